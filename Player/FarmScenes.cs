// The Player's farm scenes: the tractor ride, picking up and offloading groceries, and the ice cream.
// Art is a blank placeholder; each scene holds what its script finds, plays and taps.
using System.Collections.Generic;
using UnityEngine;

public static class FarmScenes
{
	public static void Register()
	{
		EngineHost.RegisterScene("scene_060_TractorTransport", BuildTractorTransport);
		EngineHost.RegisterScene("scene_070_PickupGroceries", BuildPickupGroceries);
		EngineHost.RegisterScene("scene_080_OffloadGroceries", BuildOffloadGroceries);
		EngineHost.RegisterScene("scene_090_IceCream", BuildIceCream);
	}

	/// <summary>A landscape layer pair: A on the screen, B one layer-width to its right.</summary>
	static FlashMovieClip[] Layer(Transform parent, string name, float y, float h)
	{
		return new FlashMovieClip[] { Kit.Clip(name, parent, 512, y, 1024, h), Kit.Clip(name + "B", parent, 512 + 1024, y, 1024, h) };
	}

	static void BuildTractorTransport()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("TractorTransport");
		root.SetActive(false);
		TractorTransport tractor = root.AddComponent<TractorTransport>();
		Transform t = root.transform;
		tractor.mcAnim = Kit.Clip("mc_tractor_anim", t, 512, 384, 1024, 768, "intro_cut", "start_gameplay");
		tractor.mcLandscapeRoot = Kit.Clip("mc_landscape", t, 0, 0, 1024, 768);
		Transform land = tractor.mcLandscapeRoot.transform;
		FlashMovieClip[] far = Layer(land, "mc_landscape_far", 550, 400);
		tractor.mcLandscapeFar = far[0];
		tractor.mcLandscapeFarB = far[1];
		tractor.mcFarB_BackSKU = Kit.Timeline("mc_farB_backsku", far[1].transform, 0, 0, 1024, 400, 3);
		FlashMovieClip[] mid = Layer(land, "mc_landscape_mid", 450, 300);
		tractor.mcLandscapeMid = mid[0];
		tractor.mcLandscapeMidB = mid[1];
		FlashMovieClip[] near = Layer(land, "mc_landscape_near", 300, 200);
		tractor.mcLandscapeNear = near[0];
		tractor.mcLandscapeNearB = near[1];
		FlashMovieClip[] front = Layer(land, "mc_landscape_front", 100, 200);
		tractor.mcLandscapeFront = front[0];
		tractor.mcLandscapeFrontB = front[1];
		FlashMovieClip[] overlay = Layer(land, "mc_landscape_overlay", 60, 120);
		tractor.mcLandscapeOverlay = overlay[0];
		tractor.mcLandscapeOverlayB = overlay[1];
		tractor.mcTractor = Kit.Button("mc_tractorside", t, 620, 260, 300, 200, "tractor_normal", "tractor_fast");
		tractor.mcWagon = Kit.Clip("mc_wagon", t, 340, 250, 260, 150, "wagoncycle");
		tractor.pivotWheels = new Transform[]
		{
			Kit.Obj("pivot_wheel_big", tractor.mcTractor.transform, 70, -80).transform,
			Kit.Obj("pivot_wheel_small", tractor.mcTractor.transform, -100, -90).transform,
			Kit.Obj("pivot_wheel_wagon", tractor.mcWagon.transform, 0, -75).transform
		};
		tractor.mcPlane = Kit.Clip("mc_plane", t, 800, 680, 120, 60, "flying_regular");
		tractor.sndMusic = Kit.Sound("snd_tractor_music");
		tractor.sndTractorSlow = Kit.Add<AudioSource>("snd_tractor_slow", t, 0, 0);
		tractor.sndTractorFast = Kit.Add<AudioSource>("snd_tractor_fast", t, 0, 0);
		tractor.sndTractorStop = Kit.Add<AudioSource>("snd_tractor_stop", t, 0, 0);
		root.SetActive(true);
	}

	static void BuildPickupGroceries()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("PickupGroceries");
		root.SetActive(false);
		PickupGroceries pickup = root.AddComponent<PickupGroceries>();
		Transform t = root.transform;
		pickup.mcAnim = Kit.Clip("mc_groceries_anim", t, 512, 384, 1024, 768, "intro_cut", "gameplay", "gameplay over");
		pickup.mcWagon = Kit.Clip("mc_wagon", t, 820, 250, 300, 200, "wagon_full");
		GameObject goods = Kit.Obj("goods", t, 0, 0);
		pickup.objDisableDuringCutScene = new GameObject[] { goods };
		Hint hint = Kit.Hint(t);
		pickup.hintPF = hint;
		pickup.mcGoods = new FlashMovieClip[6];
		for (int i = 0; i < 6; i++)
		{
			pickup.mcGoods[i] = Kit.Button("mc_goods_" + i, goods.transform, 120 + i * 110, 520, 90, 90, "click");
			Kit.Hintable(hint, pickup.mcGoods[i], Hintable.HintType.Click);
		}
		pickup.sndMusic1 = Kit.Sound("snd_groceries_music");
		pickup.sndItemFly = Kit.Add<AudioSource>("snd_item_fly", t, 0, 0);
		pickup.sndItemLand = Kit.Add<AudioSource>("snd_item_land", t, 0, 0);
		root.SetActive(true);
	}

	/// <summary>Goods for a pile: shown only while grabbed or placed, so they start inactive.</summary>
	static FlashMovieClip[] Goods(Transform parent, string name, int count)
	{
		FlashMovieClip[] goods = new FlashMovieClip[count];
		for (int i = 0; i < count; i++)
		{
			goods[i] = Kit.Clip(name + i, parent, 10000, 10000, 80, 80, "snap");
			goods[i].gameObject.SetActive(false);
		}
		return goods;
	}

	static Transform[] Anchors(Transform parent, string name, int count, float x, float y, float dx, float dy)
	{
		Transform[] anchors = new Transform[count];
		for (int i = 0; i < count; i++)
			anchors[i] = Kit.Obj(name + i, parent, x + i * dx, y + i * dy).transform;
		return anchors;
	}

	/// <summary>The outro ("gameplay_slut") holds the frames 637, 647 and 1005 its callbacks wait for;
	/// bunke_01 and bunke_02 end before frame 647, past which a playing timeline hides the goods.</summary>
	static void BuildOffloadGroceries()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("OffloadGroceries");
		root.SetActive(false);
		OffloadGroceries offload = root.AddComponent<OffloadGroceries>();
		Transform t = root.transform;
		offload.mcAnim = Kit.Timeline("mc_offload_anim", t, 512, 384, 1024, 768, 1020, "intro_cut", 0, "bunke_01", 15, "bunke_02", 30, "gameplay_slut", 45);
		offload.mcAnimOverlay = Kit.Clip("mc_offload_overlay", t, 512, 384, 1024, 768, "intro_cut", "bunke_01", "bunke_02", "gameplay_slut");
		offload.mcFader = Kit.Clip("mc_fader", t, 512, 384, 1024, 768, "fade_in");
		offload.mcShopKeeper = Kit.Clip("mc_shopkeeper", t, 120, 300, 150, 250, "idle", "point");
		offload.mcPile1 = Kit.Clip("mc_pile1", t, 850, 200, 200, 150, "0", "1", "2", "3", "4");
		offload.mcPile2 = Kit.Clip("mc_pile2", t, 850, 200, 200, 150, "enter", "0", "1", "2");
		GameObject pileCollider = Kit.Obj("PileCollider", t, 850, 200);
		Kit.Box(pileCollider.transform, 200, 150);
		offload.objDisableDuringCutScene = new GameObject[] { pileCollider, offload.mcPile1.gameObject };
		offload.objDisableUntilFruitStand = new GameObject[] { offload.mcPile2.gameObject };
		Transform goods = Kit.Obj("goods", t, 0, 0).transform;
		offload.mcGoods1 = Goods(goods, "mc_goods1_", 4);
		offload.mcGoods2 = Goods(goods, "mc_goods2_", 2);
		offload.mcAnchors1 = Anchors(t, "anchor1_", 4, 250, 550, 150, 0);
		offload.mcAnchors2 = Anchors(t, "anchor2_", 2, 350, 350, 200, 0);
		Hint hint = Kit.Hint(t);
		offload.hintPF = hint;
		offload.pileAHintable = Kit.Hintable(hint, offload.mcPile1, Hintable.HintType.Drag, offload.mcAnchors1[0]);
		offload.pileBHintable = Kit.Hintable(hint, offload.mcPile2, Hintable.HintType.HighlightOnly, null, false);
		offload.sndMusic = Kit.Sound("snd_offload_music");
		offload.sndItemGrab = Kit.Add<AudioSource>("snd_item_grab", t, 0, 0);
		offload.sndItemSnap = Kit.Add<AudioSource>("snd_item_snap", t, 0, 0);
		root.SetActive(true);
	}

	/// <summary>gameplay loops, so it holds the frames up to the outro ("gameplay_over"), which holds frame 1383.</summary>
	static void BuildIceCream()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("IceCream");
		root.SetActive(false);
		IceCream iceCream = root.AddComponent<IceCream>();
		Transform t = root.transform;
		iceCream.mcAnim = Kit.Timeline("mc_icecream_anim", t, 512, 384, 1024, 768, 1400, "intro_cut", 0, "gameplay", 15, "gameplay_over", 1370);
		iceCream.mcAnchors = Anchors(t, "anchor_", 4, 512, 250, 0, 45);
		iceCream.mcAnchorsOutro = Anchors(t, "anchor_outro_", 4, 512, 300, 0, 45);
		Hint hint = Kit.Hint(t);
		iceCream.hintPF = hint;
		float[] xs = { 150, 300, 724, 874 };
		iceCream.mcScoops = new FlashMovieClip[4];
		iceCream.mcGlows = new FlashMovieClip[4];
		for (int i = 0; i < 4; i++)
		{
			iceCream.mcGlows[i] = Kit.Clip("mc_glow_" + i, t, xs[i], 600, 120, 120, "loop");
			FlashMovieClip scoop = Kit.Clip("mc_scoop_" + i, t, xs[i], 600, 90, 90);
			scoop.gameObject.AddComponent<SphereCollider>().radius = 45;
			Kit.Hintable(hint, scoop, Hintable.HintType.Drag, iceCream.mcAnchors[i]);
			iceCream.mcScoops[i] = scoop;
		}
		iceCream.mcFader = Kit.Clip("mc_fader", t, 512, 384, 1024, 768);
		iceCream.mcOutroRabbit = Kit.Timeline("mc_outro_rabbit", t, 200, 200, 150, 150, 30);
		iceCream.mcOutroRabbit.gameObject.SetActive(false);
		iceCream.confettiChild = BuildConfetti(t);
		iceCream.sndMusicIntro = Kit.Sound("snd_icecream_intro");
		iceCream.sndMusicShare = Kit.Sound("snd_icecream_share");
		iceCream.sndMusicOutro = Kit.Sound("snd_icecream_outro");
		iceCream.sndScoop = Kit.Add<AudioSource>("snd_scoop", t, 0, 0);
		root.SetActive(true);
	}

	/// <summary>Inactive until the outro: its Awake then clones the source clips. The lists are empty,
	/// as a scene file gives serialized lists, so Reset before that first Awake finds nothing to move.</summary>
	static Confetti BuildConfetti(Transform parent)
	{
		GameObject go = Kit.Obj("confetti", parent, 512, 0);
		go.SetActive(false);
		Confetti confetti = go.AddComponent<Confetti>();
		confetti.sources = new FlashMovieClip[3];
		for (int i = 0; i < 3; i++)
			confetti.sources[i] = Kit.Timeline("mc_confetti_" + i, go.transform, 0, 0, 20, 20, 10);
		confetti.nbConf = 12;
		confetti.allConf = new List<FlashMovieClip>();
		confetti.speed = new List<Vector3>();
		return confetti;
	}
}
