// The Player's scenes: the first scene, the scene loader (Main) and the splash. The other scenes are built
// in CrossPromotionScenes.cs, GameScenes.cs and CinemaScenes.cs. Art is a blank placeholder.
using UnityEngine;

/// <summary>
/// Scene names are paired with builder methods through EngineHost.RegisterScene; each builder
/// creates its scene's objects and wires their fields from code.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Pairs each scene name with its builder. Only CrossPromotionScenes receives config; the other
	/// groups register without it.
	/// </summary>
	public static void Register(string config)
	{
		EngineHost.RegisterScene("Bootstrap", BuildBootstrap);
		EngineHost.RegisterScene("scene_000_SplashLoader", BuildSplashLoader);
		EngineHost.RegisterScene("scene_010_Splash", BuildSplash);
		CrossPromotionScenes.Register(config);
		GameScenes.Register();
		FarmScenes.Register();
		CinemaScenes.Register();
	}

	static void BuildBootstrap()
	{
		Kit.SceneCamera();
		Kit.Add<Bootstrap>("Bootstrap", null, 0, 0);
	}

	/// <summary>Main: curtain, sounds, back arrow, scene-select button and menu, seen by its own camera
	/// placed apart from the scenes' camera (the scripts' rays take no layer mask).</summary>
	static void BuildSplashLoader()
	{
		GameObject root = new GameObject("SplashLoader");
		// The root stays inactive while components are added and wired, so Main's Awake and
		// OnEnable run only at the final SetActive(true), with every field already set.
		root.SetActive(false);
		Main main = root.AddComponent<Main>();
		Transform t = root.transform;
		// The camera and full-screen clips share x 10512, y 384, which is the splash scene's
		// centre 512, 384 moved 10000 along x.
		main.mycam = Kit.Add<Camera>("LoaderCamera", t, 10512, 384, -1000);
		main.sndCurtainOpen = Kit.Add<AudioSource>("snd_curtain_open", t, 0, 0);
		main.sndCurtainClose = Kit.Add<AudioSource>("snd_curtain_close", t, 0, 0);
		Kit.Set(main, "loader", Kit.Clip("mc_loader", t, 10512, 384, 1024, 768, "close", "open"));
		Kit.Set(main, "blackFadeLayer", Kit.Clip("mc_blackfade", t, 10512, 384, 1024, 768, "fade"));
		Kit.Set(main, "greenFadeLayer", Kit.Clip("mc_greenfade", t, 10512, 384, 1024, 768, "fadein", "in", "out"));
		Kit.Set(main, "icons", Kit.Clip("mc_icons", t, 10512, 384, 300, 100, "fadein", "fadeout"));
		FlashMovieClip backarrow = Kit.Button("mc_backarrow", t, 9000, 0, 200, 200, "appear", "disappear");
		// The z values give depth order among the loader's layers: back arrow at -300, collider
		// pivot at -250, menu at -200.
		backarrow.transform.localPosition = new Vector3(9000, 0, -300);
		Kit.Set(main, "backarrow", backarrow);
		main.mcSceneSelectButton = Kit.Button("mc_sceneselect_button", t, 10900, 730, 120, 60, "static", "click");
		FlashMovieClip menu = Kit.Clip("mc_sceneselect", t, 10512, 384, 800, 600, "enter", "exit", "sc020_button", "sc030_button", "sc040_button", "sc050_button", "sc060_button", "sc070_button", "sc080_button", "sc090_button");
		menu.transform.localPosition = new Vector3(10512, 384, -200);
		main.mcSceneSelect = menu;
		// Seven badges for sc030 to sc090, 80 apart: i = 30 gives x -240, i = 60 gives 0, and i =
		// 90 gives 240.
		for (int i = 30; i <= 90; i += 10)
			Kit.Clip("mc_btn" + i, menu.transform, (i - 60) * 8, 0, 40, 40, "played", "new");
		Transform pivot = Kit.Obj("pivot_sceneselect_colliders", t, 10512, 384, -250).transform;
		Kit.Box(pivot, 800, 600);
		string[] names = { "scene_020_BuildBoat", "scene_030_SailBoat", "scene_040_PickupHay", "scene_050_Crane", "scene_060_TractorTransport", "scene_070_PickupGroceries", "scene_080_OffloadGroceries", "scene_090_IceCream" };
		for (int i = 0; i < names.Length; i++)
			Kit.Box(Kit.Obj(names[i], pivot, (i % 4 - 1.5f) * 180, i < 4 ? -180 : -280, -10).transform, 150, 150);
		main.pivotSceneSelectColliders = pivot;
		root.SetActive(true);
	}

	static void BuildSplash()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("Splash");
		// Kept inactive for the same reason as the loader root: Splash wakes only once its fields
		// are filled.
		root.SetActive(false);
		Splash splash = root.AddComponent<Splash>();
		Transform t = root.transform;
		splash.mcAnim = Kit.Clip("mc_splash_bg", t, 512, 384, 1024, 768, "splash");
		splash.mcSplashAnim = Kit.Clip("mc_splash_anim", t, 512, 384, 1024, 768, "enter_first", "enter", "idle", "end");
		// The play button is a child of the animated splash clip, so it moves with it. The local z
		// of -10 puts it just in front of that parent.
		splash.mcPlay = Kit.Button("mc_play", splash.mcSplashAnim.transform, 0, -200, 200, 120, "down", "up");
		splash.mcPlay.transform.localPosition = new Vector3(0, -200, -10);
		splash.sndMusic = Kit.Sound("snd_splash_music");
		splash.TVButtonHolder = Kit.Clip("mc_tv_holder", t, 880, 150, 200, 200, "enter", "idle", "exit");
		splash.TVButton = Kit.Button("mc_tv_button", splash.TVButtonHolder.transform, 0, 0, 160, 160, "touch", "release");
		// Same parenting and z offset for the TV button inside its holder.
		splash.TVButton.transform.localPosition = new Vector3(0, 0, -10);
		// Because the override frame is "idle", a touch restarts "click" while the bird idles or
		// stands still, and "idle" loops again once "click" ends.
		PlayAnimOnClick decoration = Kit.Button("mc_splash_bird", t, 150, 600, 120, 120, "idle", "click").gameObject.AddComponent<PlayAnimOnClick>();
		decoration.anim_frame = "click";
		decoration.override_frame = "idle";
		decoration.resume_loop_frame = "idle";
		decoration.sndClick = Kit.Sound("snd_bird");
		root.SetActive(true);
	}
}
