// The Player's boat and hay scenes: building and sailing the boat, picking up the hay and the crane.
// Art is a blank placeholder; each scene holds what its script finds, plays and taps.
using System.Collections.Generic;
using UnityEngine;

public static class GameScenes
{
	public static void Register()
	{
		EngineHost.RegisterScene("scene_020_BuildBoat", BuildBuildBoat);
		EngineHost.RegisterScene("scene_030_SailBoat", BuildSailBoat);
		EngineHost.RegisterScene("scene_040_PickupHay", BuildPickupHay);
		EngineHost.RegisterScene("scene_050_Crane", BuildCrane);
	}

	/// <summary>Labels "0".."count" for clips played by a count.</summary>
	static string[] Counts(int count)
	{
		string[] labels = new string[count + 1];
		for (int i = 0; i <= count; i++)
			labels[i] = "" + i;
		return labels;
	}

	static void BuildBuildBoat()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("BuildBoat");
		root.SetActive(false);
		BuildBoat build = root.AddComponent<BuildBoat>();
		Transform t = root.transform;
		build.mcAnim = Kit.Clip("mc_buildboat_anim", t, 512, 384, 1024, 768, "intro_cut");
		build.mcFrontBlocks = new FlashMovieClip[]
		{
			Kit.Button("mc_block_front_0", t, 300, 550, 200, 150, "enter", "float", "click"),
			Kit.Button("mc_block_front_1", t, 724, 550, 200, 150, "enter", "float", "click")
		};
		build.mcBackBlocks = new FlashMovieClip[]
		{
			Kit.Button("mc_block_back_0", t, 300, 380, 200, 150, "enter", "float", "click"),
			Kit.Button("mc_block_back_1", t, 724, 380, 200, 150, "enter", "float", "click")
		};
		build.sndMusic = Kit.Sound("snd_buildboat_music");
		build.sndAmbience = Kit.Add<AudioSource>("snd_ambience", t, 0, 0);
		build.sndClick = Kit.Add<AudioSource>("snd_click", t, 0, 0);
		build.hintPF = Kit.Hint(t);
		Kit.Hintable(build.hintPF, build.mcFrontBlocks[0], Hintable.HintType.Click);
		Kit.Hintable(build.hintPF, build.mcBackBlocks[0], Hintable.HintType.Click);
		root.SetActive(true);
	}

	/// <summary>The boat (SailBoat, its Rigidbody and collider) sails at the bottom; the level, with
	/// its own Rigidbody, carries the animals, the fast stream and the end zone down past it.</summary>
	static void BuildSailBoat()
	{
		Kit.SceneCamera();
		GameObject scene = new GameObject("SailBoatScene");
		scene.SetActive(false);
		Transform s = scene.transform;
		GameObject boat = Kit.Obj("boat", s, 512, 150, -200);
		SailBoat sail = boat.AddComponent<SailBoat>();
		sail.bodyBoat = boat.AddComponent<Rigidbody>();
		sail.bodyBoat.mass = 10;
		sail.bodyBoat.drag = 6;
		Kit.Box(sail.bodyBoat, 100, 140);
		sail.mcAnim = Kit.Timeline("mc_sailboat_anim", s, 512, 384, 1024, 768, 240, "intro_cut", 0, "gameplay", 210);
		sail.mcIntro = Kit.Timeline("mc_intro", s, 512, 384, 1024, 768, 210, "intro_cut", 0);
		sail.mcIntroBoat = Kit.Timeline("mc_intro_boat", sail.mcIntro.transform, 0, 0, 200, 150, 5);
		sail.mcBoatTypes = new FlashMovieClip[4];
		for (int i = 0; i < 4; i++)
		{
			sail.mcBoatTypes[i] = Kit.Clip("mc_boat_type_" + i, boat.transform, 0, 0, 100, 140, "straight", "straight_left", "left", "straight_right", "right");
			sail.mcBoatTypes[i].gameObject.SetActive(i == 0);
		}
		sail.mcBoat = sail.mcBoatTypes[0];
		sail.mcBoatWave = Kit.Timeline("mc_boat_wave", s, 0, 0, 100, 60, 20);

		sail.mcLevel = Kit.Clip("mc_level", s, 512, 1500, 1024, 3000);
		Rigidbody levelBody = sail.mcLevel.gameObject.AddComponent<Rigidbody>();
		levelBody.drag = 0.3f;
		Transform level = sail.mcLevel.transform;
		sail.mcAnimalAnims = new FlashMovieClip[]
		{
			Kit.Button("mc_abe_0", level, -300, -1050, 120, 120, "idle", "active"),
			Kit.Button("mc_padde_0", level, 300, -900, 120, 120, "idle", "active"),
			Kit.Button("mc_krok_0", level, 0, -700, 160, 100, "idle", "active"),
			Kit.Button("mc_flodhest_0", level, -250, -350, 140, 120, "idle", "active"),
			Kit.Button("mc_palme_0", level, 300, -250, 120, 160, "idle", "active")
		};
		Kit.Box(Kit.Obj("fast_stream", level, 0, -500).transform, 300, 200).isTrigger = true;
		sail.colliderEndZone = Kit.Box(Kit.Obj("end_zone", level, 0, -50).transform, 3000, 100);
		sail.colliderEndZone.isTrigger = true;

		sail.sndMusic = Kit.Sound("snd_sailboat_music");
		sail.sndAmbience = Kit.Add<AudioSource>("snd_ambience", s, 0, 0);
		sail.sndCrocodile = Kit.Add<AudioSource>("snd_crocodile", s, 0, 0);
		sail.sndHippo = Kit.Add<AudioSource>("snd_hippo", s, 0, 0);
		sail.sndMonkeys = Kit.Add<AudioSource>("snd_monkeys", s, 0, 0);
		sail.sndTurtle = Kit.Add<AudioSource>("snd_turtle", s, 0, 0);
		sail.sndWave = Kit.Add<AudioSource>("snd_wave", s, 0, 0);
		scene.SetActive(true);
	}

	/// <summary>The bales lie in a pile that is hidden during the intro; the target is where they are delivered.</summary>
	static void BuildPickupHay()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("PickupHay");
		root.SetActive(false);
		PickupHay hay = root.AddComponent<PickupHay>();
		Transform t = root.transform;
		hay.mcAnim = Kit.Timeline("mc_pickuphay_anim", t, 512, 384, 1024, 768, 465, "intro_cut", 0, "gameplay", 330,
			"1", 345, "2", 360, "3", 375, "4", 390, "5", 405, "6", 420, "7", 435, "gameplay_done", 450);
		hay.mcBoatLand = Kit.Timeline("mc_boat_land", t, 200, 250, 300, 200, 30);
		hay.mcBoat = Kit.Timeline("mc_boat", t, 200, 250, 200, 150, 5);
		hay.mcBgAnimated = Kit.Timeline("mc_bg_animated", t, 512, 384, 1024, 768, 30);
		hay.mcFader = Kit.Clip("mc_fader", t, 512, 384, 1024, 768, "fade_in", "crossfade");
		hay.pivotTarget = Kit.Obj("pivot_target", t, 850, 550).transform;
		GameObject pile = Kit.Obj("bales", t, 0, 0);
		hay.objDisableDuringCutScene = new GameObject[] { pile };
		hay.objDisableDuringOutro = new GameObject[] { pile };
		hay.sndMusic = Kit.Sound("snd_pickuphay_music");
		hay.sndHayFly = Kit.Add<AudioSource>("snd_hay_fly", t, 0, 0);
		hay.sndHayLand = Kit.Add<AudioSource>("snd_hay_land", t, 0, 0);
		hay.hintPF = Kit.Hint(t);
		for (int i = 0; i < 7; i++)
		{
			FlashMovieClip bale = Kit.Button("mc_bale_" + i, pile.transform, 150 + i * 90, 200, 80, 60, "idle", "click");
			Kit.Hintable(hay.hintPF, bale, Hintable.HintType.Drag, hay.pivotTarget);
		}
		root.SetActive(true);
	}

	/// <summary>The crane's hook goes from HookPosUp down to HookPosDown; the pile is at the right, the horse
	/// beside it; the build items are children of the Crane object so their messages reach it.</summary>
	static void BuildCrane()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("Crane");
		root.SetActive(false);
		Crane crane = root.AddComponent<Crane>();
		Transform t = root.transform;
		crane.mcAnim = Kit.Clip("mc_crane_anim", t, 512, 384, 1024, 768, "intro_cut", "buildButtom", "buildTop");
		crane.mcCrane = Kit.Timeline("mc_crane", t, 300, 450, 200, 400, 75, "idle", 60);
		crane.mcBoys = Kit.Timeline("mc_boys", t, 150, 650, 200, 150, 75, "idle", 0, "FarmerDrop", 15, "throw", 30);
		crane.mcStackUp = Kit.Clip("mc_stack_up", t, 150, 500, 150, 150, Counts(7));
		crane.mcStackDown = Kit.Clip("mc_stack_down", t, 700, 200, 200, 150, Counts(7));
		crane.mcHorse = Kit.Clip("mc_horse", t, 900, 450, 200, 150, "horse_idle", "horse_eat", "horse_eat_2");
		crane.mcHorseBale = Kit.Clip("mc_horse_bale", t, 700, 200, 80, 60);
		crane.mcHorseBale.gameObject.SetActive(false);
		crane.pivotBalePos = Kit.Obj("pivot_bale_pos", t, 900, 450).transform;
		crane.pivotPilePos = Kit.Obj("pivot_pile_pos", t, 700, 200).transform;
		Kit.Obj("HookPosUp", t, 300, 600);
		Transform hookDown = Kit.Obj("HookPosDown", t, 300, 250).transform;
		Transform hook = Kit.Obj("HookCollider", t, 300, 600, -10).transform;
		Kit.Box(hook, 100, 100);
		Kit.Box(Kit.Obj("HayStackCollider", t, 700, 200, -10).transform, 200, 150);
		crane.mcBarnBottom = Kit.Timeline("mc_barn_bottom", t, 512, 300, 250, 150, 3);
		crane.mcBarnBottomOl = Kit.Timeline("mc_barn_bottom_ol", t, 512, 300, 250, 150, 3);
		crane.mcBarnTop = Kit.Timeline("mc_barn_top", t, 512, 450, 250, 150, 3);
		crane.mcBarnTopOl = Kit.Timeline("mc_barn_top_ol", t, 512, 450, 250, 150, 3);
		crane.buildItemList = new List<FlashMovieClip>();
		crane.buildItemVariationHolderList = new List<FlashMovieClip>();
		for (int i = 0; i < 3; i++)
		{
			FlashMovieClip item = Kit.Button("mc_buildItem_0" + (i + 1), t, 500 + i * 160, 690, 140, 80, "enter", "hover", "exit");
			item.gameObject.AddComponent<ButtonTouchEvents>().sendEvent = true;
			crane.buildItemList.Add(item);
			crane.buildItemVariationHolderList.Add(Kit.Timeline("mc_buildItem_variation_0" + (i + 1), item.transform, 0, 0, 120, 60, 6));
		}
		crane.sndMusic = Kit.Sound("snd_crane_music");
		crane.sndCraneDown = Kit.Add<AudioSource>("snd_crane_down", t, 0, 0);
		crane.sndHookHay = Kit.Add<AudioSource>("snd_hook_hay", t, 0, 0);
		crane.sndThrowHay = Kit.Add<AudioSource>("snd_throw_hay", t, 0, 0);
		crane.sndTractorLoop = Kit.Add<AudioSource>("snd_tractor_loop", t, 0, 0);
		crane.hintPF = Kit.Hint(t);
		Kit.Hintable(crane.hintPF, crane.buildItemList[0], Hintable.HintType.Click);
		crane.CraneHintable = Kit.Hintable(crane.hintPF, hook, Hintable.HintType.Drag, hookDown, false);
		root.SetActive(true);
	}
}
