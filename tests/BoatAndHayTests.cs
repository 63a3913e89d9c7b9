using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class BoatAndHayTests
{
	static readonly string[] Build = { "wait 1", "tap mc_buildItem_01", "wait 1.5", "tap mc_buildItem_02", "wait 1.5" };
	static readonly string[] Hoist = { "down HookCollider", "move 300 200", "move 300 650", "up", "wait 2" };
	static readonly string[] Feed = { "down HayStackCollider", "move mc_horse", "up" };

	static bool Playing(string sound)
	{
		return Harness.Find<AudioSource>(sound).isPlaying;
	}

	static string[] Times(int n, params string[] commands)
	{
		return Enumerable.Repeat(commands, n).SelectMany(c => c).ToArray();
	}

	/// <summary>Front block 1 then back block 0 make boat type 2, which the sailing scene shows.</summary>
	[Fact]
	public void BuildBoatPicksFrontThenBackAndSetsTheBoatType()
	{
		using (Harness h = new Harness().Start("scene_020_BuildBoat"))
		{
			h.Play("wait 1", "tap mc_block_front_1");
			Assert.Equal("click", Label("mc_block_front_1"));
			Assert.Null(GameObject.Find("mc_block_front_0"));
			Assert.Contains("Front block done", h.Play("wait 1"));
			string output = h.Play("tap mc_block_back_0", "wait 3");
			Assert.Contains("Back block done", output);
			Assert.Contains("loaded scene_030_SailBoat", output);
			Assert.Equal(2, Main.boatType);
			Assert.Equal(3, (int)Clip("mc_intro_boat").curFrame);
		}
	}

	/// <summary>After the intro the level scrolls; the crocodile bump slows it and pushes the boat; the fast stream speeds it; the end zone or a passed level goes to 040.</summary>
	[Fact]
	public void SailingScrollsBumpsSpeedsAndEndsAtTheHay()
	{
		using (Harness h = new Harness().Start("scene_030_SailBoat"))
		{
			h.Play("wait 6.5");
			Assert.Null(GameObject.Find("mc_level"));
			h.Play("wait 3.4");
			Assert.Equal("gameplay", Label("mc_sailboat_anim"));
			Rigidbody level = Harness.Find<Rigidbody>("mc_level");
			Assert.Equal(-150, level.velocity.y);
			float slowest = 150, fastest = 0;
			string output = "";
			for (int i = 0; i < 20; i++)
			{
				output += h.Play("wait 0.1");
				slowest = Math.Min(slowest, -level.velocity.y);
				fastest = Math.Max(fastest, -level.velocity.y);
			}
			Assert.Contains("croc", output);
			Assert.Equal("active", Label("mc_krok_0"));
			Assert.True(Playing("snd_crocodile"));
			Assert.True(slowest < 140);
			Assert.Equal(300, fastest);
			Assert.True(Pos("boat").x < 480 && Pos("boat").y > 180);
			output = h.Play("wait 6");
			Assert.Contains("loaded scene_040_PickupHay", output);
			Assert.DoesNotContain("RESET MCLEVEL", output);
		}
		using (Harness h = new Harness().Start("scene_030_SailBoat"))
		{
			h.Play("wait 7");
			GameObject.Find("mc_level").transform.position = new Vector3(512, -1, 0);
			Assert.Contains("loaded scene_040_PickupHay", h.Play("wait 2"));
			Assert.Contains("RESET MCLEVEL", h.Output);
		}
	}

	/// <summary>Dragging steers the boat with its turn clips; taps wake the animals with their sounds.</summary>
	[Fact]
	public void SailingSteersByDragAndTapsWakeTheAnimals()
	{
		using (Harness h = new Harness().Start("scene_030_SailBoat"))
		{
			h.Play("wait 7");
			Assert.Contains("padde", h.Play("tap mc_padde_0"));
			Assert.Equal("active", Label("mc_padde_0"));
			Assert.True(Playing("snd_turtle"));
			h.Play("down boat", "move 900 400", "wait 0.3");
			Assert.Equal("straight_right", Label("mc_boat_type_0"));
			h.Play("wait 0.7");
			Assert.True(Pos("boat").x > 650 && Pos("boat").y > 200);
			h.Play("move 100 70", "wait 0.3");
			Assert.Equal("left", Label("mc_boat_type_0"));
			h.Play("up");
			Assert.Equal("straight", Label("mc_boat_type_0"));
			string output = h.Play("wait 1", "tap mc_palme_0", "tap mc_flodhest_0");
			Assert.Contains("picnic or camping", output);
			Assert.Contains("flodhest", output);
			Assert.Equal("active", Label("mc_palme_0"));
			Assert.True(Playing("snd_hippo"));
			h.Play("wait 0.6");
			Assert.Equal("idle", Label("mc_flodhest_0"));
			Assert.Equal("active", Label("mc_padde_0"));
		}
	}

	/// <summary>A tap throws a bale, a drag onto the target delivers one, a drag elsewhere tweens back; 7 bales go to the crane with the music kept.</summary>
	[Fact]
	public void PickupHayThrowsDeliversOrReturnsBalesThenGoesToTheCrane()
	{
		using (Harness h = new Harness().Start("scene_040_PickupHay"))
		{
			h.Play("wait 1");
			Assert.Null(GameObject.Find("mc_bale_0"));
			h.Play("wait 10.5", "tap mc_bale_0");
			Assert.Equal("click", Label("mc_bale_0"));
			h.Play("wait 1");
			Assert.Equal("1", Label("mc_pickuphay_anim"));
			h.Play("down mc_bale_1", "move pivot_target", "up");
			Assert.Null(GameObject.Find("mc_bale_1"));
			Assert.Equal("2", Label("mc_pickuphay_anim"));
			h.Play("down mc_bale_2", "move 500 400");
			Assert.Equal(new Vector2(500, 400), (Vector2)Pos("mc_bale_2"));
			h.Play("up", "tap mc_bale_3");
			Assert.NotEqual("click", Label("mc_bale_3"));
			Assert.Contains("TWEEN DONE", h.Play("wait 1"));
			Assert.Equal(new Vector2(330, 200), (Vector2)Pos("mc_bale_2"));
			h.Play("tap mc_bale_2", "tap mc_bale_3", "tap mc_bale_4", "tap mc_bale_5", "tap mc_bale_6", "wait 0.6");
			Assert.Equal("gameplay_done", Label("mc_pickuphay_anim"));
			Assert.Null(GameObject.Find("mc_bale_2"));
			AudioSource music = Harness.Find<AudioSource>("snd_pickuphay_music");
			Assert.Contains("loaded scene_050_Crane", h.Play("wait 2"));
			Assert.True(music && music.isPlaying);
			Assert.False(Playing("snd_crane_music"));
			h.Play(Build);
			Assert.False(music);
			Assert.True(Playing("snd_crane_music"));
		}
	}

	/// <summary>The barn is built bottom then top from the picked items; the crane and the horse then take all 7 bales and the game goes to 060.</summary>
	[Fact]
	public void CraneBuildsTheBarnThenHoistsAndFeedsAllBales()
	{
		using (Harness h = new Harness().Start("scene_050_Crane"))
		{
			h.Play("wait 1", "tap mc_buildItem_01");
			Assert.Equal("buildButtom", Label("mc_crane_anim"));
			Assert.Equal(0, (int)Clip("mc_barn_bottom").curFrame);
			Assert.Equal("exit", Label("mc_buildItem_02"));
			h.Play("wait 1.5");
			Assert.Equal(new[] { 3, 4, 5 }, new[] { 1, 2, 3 }.Select(i => (int)Clip("mc_buildItem_variation_0" + i).curFrame));
			h.Play("tap mc_buildItem_02");
			Assert.Equal("buildTop", Label("mc_crane_anim"));
			Assert.Equal(1, (int)Clip("mc_barn_top").curFrame);
			h.Play("wait 1.5");
			Assert.Equal("FarmerDrop", Label("mc_boys"));
			Assert.Contains("done2", h.Play(Hoist));
			Assert.Equal("1", Label("mc_stack_up"));
			Assert.Equal("6", Label("mc_stack_down"));
			h.Play(Feed);
			Assert.Equal("horse_eat", Label("mc_horse"));
			Assert.Equal("5", Label("mc_stack_down"));
			h.Play(Times(5, Hoist));
			Assert.Equal("6", Label("mc_stack_up"));
			Assert.Contains("loaded scene_060_TractorTransport", h.Play("wait 1.5"));
		}
	}

	/// <summary>Build items send ButtonEvents: down always, up only when unmoved; blockInput and onlyOnce silence them.</summary>
	[Fact]
	public void ButtonTouchEventsSendDownAndUnmovedUpAndHonourTheirFlags()
	{
		using (Harness h = new Harness().Start("scene_050_Crane"))
		{
			h.Play("wait 1");
			Harness.Find<ButtonTouchEvents>("mc_buildItem_03").blockInput = true;
			Assert.DoesNotContain("mc_buildItem_03", h.Play("tap mc_buildItem_03"));
			string output = h.Play("down mc_buildItem_01", "move 600 400", "up");
			Assert.Contains("callname: mc_buildItem_01_down", output);
			Assert.DoesNotContain("mc_buildItem_01_up", output);
			Harness.Find<ButtonTouchEvents>("mc_buildItem_02").onlyOnce = true;
			Assert.Equal(2, h.Play("tap mc_buildItem_02", "tap mc_buildItem_02").Split("callname: mc_buildItem_02_down").Length);
			Assert.Equal("intro_cut", Label("mc_crane_anim"));
			Assert.Contains("callname: mc_buildItem_01_up", h.Play("tap mc_buildItem_01"));
			Assert.Equal("buildButtom", Label("mc_crane_anim"));
		}
	}

	/// <summary>The crane's frame follows the hook's screen y down (1..28) and up (29..59); a hook released past frame 47 rises on its own;
	/// on a bigger screen the idle nudge takes the hook's collider back up to the hook's top.</summary>
	[Fact]
	public void CraneFrameFollowsTheHookAndARaisedHookFinishesAlone()
	{
		using (Harness h = new Harness().Start("scene_050_Crane"))
		{
			h.Play(Build);
			h.Play("down HookCollider", "move 300 700");
			Assert.Equal(1, (int)Clip("mc_crane").curFrame);
			h.Play("move 300 425");
			Assert.Equal(14, (int)Clip("mc_crane").curFrame);
			Assert.Equal(425, Pos("HookCollider").y, 0.5f);
			Assert.Contains("done1", h.Play("up", "down HookCollider", "move 300 100"));
			Assert.Equal(250, Pos("HookCollider").y, 0.5f);
			Assert.Equal("6", Label("mc_stack_down"));
			h.Play("move 300 425", "up", "wait 1");
			Assert.Equal(44, (int)Clip("mc_crane").curFrame);
			Assert.DoesNotContain("done2", h.Output);
			h.Play("down HookCollider", "move 300 500", "up");
			Assert.Equal(50, (int)Clip("mc_crane").curFrame);
			Assert.Contains("done2", h.Play("wait 0.5"));
			Assert.Equal("throw", Label("mc_boys"));
			Assert.Contains("bale delivered", h.Play("wait 1.5"));
			Assert.Equal("1", Label("mc_stack_up"));
		}
		Screen.width = 2048;
		Screen.height = 1536;
		try
		{
			using (Harness h = new Harness().Start("scene_050_Crane"))
			{
				h.Play(Build);
				h.Play("down HookCollider", "move 600 950", "up");
				Assert.Equal(10, (int)Clip("mc_crane").curFrame);
				h.Play("wait 11");
				Assert.Equal(0, (int)Clip("mc_crane").curFrame);
				Assert.Equal(Pos("HookPosUp").y, Pos("HookCollider").y, 0.5f);
			}
		}
		finally
		{
			Screen.width = 1024;
			Screen.height = 768;
		}
	}

	/// <summary>The horse takes no bale while eating and none after its second; bales dropped elsewhere slide back to the pile.</summary>
	[Fact]
	public void HorseEatsOneBaleAtATimeAndAtMostTwoAndDroppedBalesSlideBack()
	{
		using (Harness h = new Harness().Start("scene_050_Crane"))
		{
			h.Play(Build);
			h.Play("down HayStackCollider", "move 500 400");
			Assert.Equal("6", Label("mc_stack_down"));
			Assert.Contains("TWEEN", h.Play("up", "wait 0.5"));
			Assert.Equal("7", Label("mc_stack_down"));
			h.Play(Feed);
			Assert.Contains("TWEEN", h.Play(Feed[0], Feed[1], "wait 0.2", "up", "wait 0.5"));
			Assert.Equal("6", Label("mc_stack_down"));
			h.Play(Feed);
			Assert.Equal("horse_eat_2", Label("mc_horse"));
			Assert.Contains("TWEEN", h.Play("wait 1", Feed[0], Feed[1], "up", "wait 0.5"));
			Assert.Equal("5", Label("mc_stack_down"));
			Assert.Equal("horse_eat_2", Label("mc_horse"));
		}
	}

	/// <summary>A last bale held on the hook keeps the crane waiting until it is delivered; a last bale fed goes on when the horse is done, a second one 1.5 s later.</summary>
	[Fact]
	public void CraneWaitsForTheLastHookedBaleAndLeavesAfterTheLastFeed()
	{
		foreach (bool feedLast in new[] { false, true })
		{
			using (Harness h = new Harness().Start("scene_050_Crane"))
			{
				h.Play(Build);
				h.Play(Times(6, Hoist));
				if (feedLast)
				{
					Assert.Contains("loaded scene_060_TractorTransport", h.Play(Feed.Concat(new[] { "wait 2" }).ToArray()));
					continue;
				}
				h.Play("down HookCollider", "move 300 200");
				Assert.Equal("0", Label("mc_stack_down"));
				Assert.DoesNotContain("JumpToScene", h.Play("wait 6"));
				Assert.Contains("loaded scene_060_TractorTransport", h.Play("move 300 650", "up", "wait 3"));
			}
		}
		using (Harness h = new Harness().Start("scene_050_Crane"))
		{
			h.Play(Build);
			h.Play(Times(5, Hoist));
			h.Play(Feed);
			h.Play("wait 0.6");
			h.Play(Feed);
			Assert.DoesNotContain("JumpToScene", h.Play("wait 1.3"));
			Assert.Contains("loaded scene_060_TractorTransport", h.Play("wait 2"));
		}
	}
}
