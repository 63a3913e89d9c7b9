using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

public class FarmTests
{
	static readonly string[] Scoops = { "down mc_scoop_0", "move 512 250", "up", "down mc_scoop_1", "move 512 295", "up",
		"down mc_scoop_2", "move 512 340", "up", "down mc_scoop_3", "move 512 385", "up" };

	static void At(string name, float x, float y)
	{
		Vector3 p = Pos(name);
		Assert.Equal(x, p.x, 0.5f);
		Assert.Equal(y, p.y, 0.5f);
	}

	static string[] Place(float x, float y)
	{
		return new[] { "down PileCollider", "move " + x + " " + y, "up" };
	}

	/// <summary>Holding the tractor boosts speed and sound; layers scroll at their rates and wrap; wheels turn; the ride ends at 070.</summary>
	[Fact]
	public void TractorBoostsWhileHeldScrollsAndDrivesOn()
	{
		using (Harness h = new Harness().Start("scene_060_TractorTransport"))
		{
			string[] layers = { "mc_landscape_near", "mc_landscape_front", "mc_landscape_mid", "mc_landscape_far", "mc_landscape_overlay" };
			float[] rates = { 1, 1, 0.5f, 0.25f, 2 };
			h.Play("wait 1");
			Transform wheel = GameObject.Find("pivot_wheel_big").transform;
			float[] before = layers.Select(l => Pos(l).x).ToArray();
			Quaternion turned = wheel.localRotation;
			h.Play("wait 0.5");
			for (int i = 0; i < layers.Length; i++)
				Assert.Equal(-80 * rates[i], Pos(layers[i]).x - before[i], 0.1f);
			turned = Quaternion.Inverse(turned) * wheel.localRotation;
			Assert.Equal(-80 / (2 * 3.14f * 68.5f) * 360, 2 * Math.Atan2(turned.z, turned.w) * 180 / Math.PI, 0.1);
			AudioSource slow = Harness.Find<AudioSource>("snd_tractor_slow"), fast = Harness.Find<AudioSource>("snd_tractor_fast");
			h.Play("down mc_tractorside");
			Assert.Equal("tractor_fast", Label("mc_tractorside"));
			Assert.True(fast.isPlaying && !slow.isPlaying);
			float near = Pos("mc_landscape_near").x;
			h.Play("wait 0.5");
			Assert.Equal(-320, Pos("mc_landscape_near").x - near, 0.1f);
			h.Play("wait 3");
			foreach (string l in layers)
			{
				Assert.InRange(Pos(l).x, -760, 1336);
				Assert.Equal(1024, Math.Abs(Pos(l + "B").x - Pos(l).x), 0.1f);
			}
			h.Play("up");
			Assert.Equal("tractor_normal", Label("mc_tractorside"));
			Assert.True(slow.isPlaying && !fast.isPlaying);
			Assert.DoesNotContain("JumpToScene", h.Play("down mc_tractorside", "wait 14.9"));
			Assert.True(Harness.Find<AudioSource>("snd_tractor_stop").isPlaying);
			Assert.Contains("JumpToScene: scene_070_PickupGroceries", h.Play("wait 0.04"));
			Assert.Contains("loaded scene_070_PickupGroceries", h.Play("up", "wait 3"));
		}
	}

	/// <summary>Each of the 6 goods counts once when tapped; the full wagon plays its outro and the game goes to 080.</summary>
	[Fact]
	public void PickupFillsTheWagonThenGoesToOffload()
	{
		using (Harness h = new Harness().Start("scene_070_PickupGroceries"))
		{
			h.Play("wait 1", "tap mc_goods_0", "tap mc_goods_0");
			Assert.Equal("click", Label("mc_goods_0"));
			h.Play("tap mc_goods_1", "tap mc_goods_2", "tap mc_goods_3", "tap mc_goods_4", "wait 0.6");
			Assert.False(Clip("mc_wagon").isPlaying);
			h.Play("tap mc_goods_5", "wait 0.6");
			Assert.Equal("wagon_full", Label("mc_wagon"));
			h.Play("wait 0.5");
			Assert.Null(GameObject.Find("mc_wagon"));
			Assert.Equal("gameplay over", Label("mc_groceries_anim"));
			Assert.Contains("loaded scene_080_OffloadGroceries", h.Play("wait 4"));
		}
	}

	/// <summary>Goods dragged from the piles snap onto the anchors; the fruit stand follows the first pile, the outro goes to 090.</summary>
	[Fact]
	public void OffloadFillsBothPilesThenGoesToIceCream()
	{
		using (Harness h = new Harness().Start("scene_080_OffloadGroceries"))
		{
			h.Play("wait 1");
			for (int i = 0; i < 4; i++)
			{
				h.Play(Place(250 + i * 150, 550));
				At("mc_goods1_" + i, 250 + i * 150, 550);
			}
			Assert.Null(GameObject.Find("mc_pile2"));
			h.Play("wait 1");
			Assert.Equal("enter", Label("mc_pile2"));
			h.Play(Place(350, 350));
			h.Play(Place(550, 350));
			At("mc_goods2_1", 550, 350);
			Assert.Equal("gameplay_slut", Label("mc_offload_anim"));
			Assert.Contains("loaded scene_090_IceCream", h.Play("wait 35"));
		}
	}

	/// <summary>A good snaps within 70 of a free anchor only; released unsnapped it goes back onto the pile.</summary>
	[Fact]
	public void OffloadSnapsNearFreeAnchorsAndReturnsReleasedGoods()
	{
		using (Harness h = new Harness().Start("scene_080_OffloadGroceries"))
		{
			h.Play("wait 1", "down PileCollider", "move 319 550");
			At("mc_goods1_0", 250, 550);
			h.Play("move 321 550");
			At("mc_goods1_0", 321, 550);
			Assert.Equal("3", Label("mc_pile1"));
			h.Play("up");
			Assert.Null(GameObject.Find("mc_goods1_0"));
			Assert.Equal("4", Label("mc_pile1"));
			h.Play(Place(250, 550));
			h.Play("down PileCollider", "move 260 550");
			At("mc_goods1_1", 260, 550);
			h.Play("up");
			Assert.Null(GameObject.Find("mc_goods1_1"));
			Assert.Equal("3", Label("mc_pile1"));
		}
	}

	/// <summary>Scoops stack on the anchors, a drop away slides back; the outro counts a playthrough and returns to the splash.</summary>
	[Fact]
	public void IceCreamStacksScoopsThenReturnsToSplash()
	{
		using (Harness h = new Harness().Start("scene_090_IceCream"))
		{
			h.Play("wait 1", "down mc_scoop_1", "move 400 400");
			At("mc_scoop_1", 400, 400);
			h.Play("up", "wait 0.3");
			At("mc_scoop_1", 300, 600);
			Assert.Contains("DONE", h.Play(Scoops));
			for (int i = 0; i < 4; i++) At("mc_scoop_" + i, 512, 250 + i * 45);
			h.Play("wait 1.4");
			Assert.Equal("gameplay_over", Label("mc_icecream_anim"));
			Assert.True(Clip("mc_outro_rabbit").isPlaying);
			Assert.NotNull(GameObject.Find("confetti"));
			At("mc_scoop_3", 512, 435);
			Assert.Equal(0, Main.num_playthroughs);
			Assert.Contains("loaded scene_010_Splash", h.Play("wait 3"));
			Assert.Equal(1, Main.num_playthroughs);
		}
	}

	/// <summary>Only the next anchor takes a scoop, whichever scoop it is, and snaps it while still held.</summary>
	[Fact]
	public void IceCreamTakesScoopsOnlyOnTheNextAnchor()
	{
		using (Harness h = new Harness().Start("scene_090_IceCream"))
		{
			h.Play("wait 1", "down mc_scoop_3", "move 512 340");
			At("mc_scoop_3", 512, 340);
			h.Play("move 512 255");
			At("mc_scoop_3", 512, 250);
			h.Play("up", "wait 0.3", "down mc_scoop_0", "move 470 250");
			At("mc_scoop_3", 512, 250);
			At("mc_scoop_0", 470, 250);
			h.Play("move 512 300");
			At("mc_scoop_0", 512, 295);
		}
	}

	/// <summary>Escape in a game scene goes back to its previous scene.</summary>
	[Fact]
	public void EscapeGoesBackToThePreviousScene()
	{
		foreach (string[] scenes in new[] { new[] { "scene_040_PickupHay", "scene_030_SailBoat" }, new[] { "scene_070_PickupGroceries", "scene_060_TractorTransport" } })
		{
			using (Harness h = new Harness().Start(scenes[0]))
			{
				Assert.Contains("loaded " + scenes[1], h.Play("wait 1", "key", "wait 3"));
			}
		}
	}

	/// <summary>After the idle time the first hintable gets a tap hint, which repeats after the next idle time.</summary>
	[Fact]
	public void HintTapsTheFirstHintableAfterIdle()
	{
		using (Harness h = new Harness().Start("scene_070_PickupGroceries"))
		{
			h.Play("wait 5.4");
			Assert.False(Clip("hint_hand").isPlaying);
			h.Play("wait 0.2");
			At("Hint", 120, 520);
			Assert.True(Clip("hint_highlight").isPlaying);
			h.Play("wait 0.5");
			Assert.Equal("tap", Label("hint_hand"));
			h.Play("wait 1");
			Assert.False(Clip("hint_hand").isPlaying);
			h.Play("wait 4.5");
			Assert.Equal("appear", Label("hint_hand"));
			Assert.True(Clip("hint_hand").isPlaying);
		}
	}

	/// <summary>A tap restarts the hint timer, and the hint skips goods already tapped.</summary>
	[Fact]
	public void HintTimerRestartsOnPlayAndSkipsInactiveHintables()
	{
		using (Harness h = new Harness().Start("scene_070_PickupGroceries"))
		{
			h.Play("wait 4", "tap mc_goods_0", "wait 1.6");
			Assert.False(Clip("hint_hand").isPlaying);
			h.Play("wait 3.5");
			Assert.True(Clip("hint_hand").isPlaying);
			At("Hint", 230, 520);
		}
	}

	/// <summary>The first pile's hint drags the hand to its anchor; once it is done the second pile only highlights.</summary>
	[Fact]
	public void HintDragsTowardsTheTargetOrOnlyHighlights()
	{
		using (Harness h = new Harness().Start("scene_080_OffloadGroceries"))
		{
			h.Play("wait 5.6");
			At("hint_hand", 850, 200);
			h.Play("wait 1.9");
			At("hint_hand", 250, 550);
			h.Play("wait 1");
			for (int i = 0; i < 4; i++) h.Play(Place(250 + i * 150, 550));
			h.Play("wait 5.2");
			Assert.True(Clip("hint_highlight").isPlaying);
			Assert.False(Clip("hint_hand").isPlaying);
			At("Hint", 850, 200);
		}
	}

	/// <summary>The outro's confetti clones the sources, falls, and Reset puts every piece back on top.</summary>
	[Fact]
	public void ConfettiClonesFallsAndResets()
	{
		using (Harness h = new Harness().Start("scene_090_IceCream"))
		{
			h.Play("wait 1");
			h.Play(Scoops);
			h.Play("wait 1.4");
			Confetti confetti = Harness.Find<Confetti>("confetti");
			Assert.Equal(12, confetti.allConf.Distinct().Count());
			Assert.Equal(9, confetti.allConf.Count(c => c.name.EndsWith("(Clone)") && c.transform.parent == confetti.transform));
			Assert.All(confetti.allConf, c => Assert.True(c.isPlaying));
			float[] y = confetti.allConf.Select(c => c.transform.position.y).ToArray();
			h.Play("wait 0.2");
			for (int i = 0; i < 12; i++) Assert.InRange(y[i] - confetti.allConf[i].transform.position.y, 19.9f, 60.1f);
			foreach (FlashMovieClip c in confetti.allConf) c.transform.localPosition = new Vector3(0, -2000, 0);
			confetti.Reset();
			Assert.All(confetti.allConf, c => Assert.InRange(c.transform.localPosition.y, 0, 500));
		}
	}
}
