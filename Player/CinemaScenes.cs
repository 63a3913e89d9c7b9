// The Player's cinema scene: the row of downloadable videos, its camera positions and the version text.
// Art is a blank placeholder; the scene holds what the cinema's scripts find, play and touch.
using CapeVideoDLC;
using net.cape.videodlc.common;
using UnityEngine;

public static class CinemaScenes
{
	public static void Register()
	{
		EngineHost.RegisterScene("CinemaScene", BuildCinema);
	}

	/// <summary>The camera stays on world = screen pixels at every position (playzoom only comes nearer).
	/// The holder sits with its first item (local x 0; items 860 apart) on the centre of the screen.
	/// Items lie at the holder's z, so the item's collider is set nearer the camera than the holder's.</summary>
	static void BuildCinema()
	{
		Kit.SceneCamera();
		GameObject root = new GameObject("Cinema");
		root.SetActive(false);
		root.AddComponent<XMLLoader>();
		FenlatiaCinema cinema = root.AddComponent<FenlatiaCinema>();
		Transform t = root.transform;

		cinema.camPosMan = Kit.Add<CameraPositionManager>("CameraPositions", t, 0, 0);
		Transform positions = cinema.camPosMan.transform;
		Kit.Obj("start", positions, 512, 384, -1100);
		Kit.Obj("playmovie", positions, 512, 384, -1000);
		Kit.Obj("playzoom", positions, 512, 384, -900);

		cinema.cinemabg = Kit.Clip("mc_cinemabg", t, 512, 384, 1024, 768);
		cinema.screenBG = Kit.Timeline("mc_screenbg", t, 512, 384, 1024, 768, 2);
		cinema.darkener = Kit.Clip("mc_darkener", t, 512, 384, 1024, 768, "godark", "golight");

		VideoPreviewHolder holder = Kit.Add<VideoPreviewHolder>("VideoPreviewHolder", t, 512, 384);
		Kit.Box(holder, 1024, 700);
		cinema.videoPreviewHolder = holder;
		cinema.loadingItem = Kit.Clip("mc_loading", holder.transform, 0, 0, 200, 200);
		cinema.videoItem = BuildVideoItem(holder.transform);

		GameObject version = Kit.Obj("VersionNumber", t, 960, 20, -10);
		version.AddComponent<MeshRenderer>();
		version.AddComponent<TextMesh>();
		version.AddComponent<VersionNumberDisplay>();
		root.SetActive(true);
	}

	/// <summary>The template the cinema clones for each video: button (0 idle, 1 downloading, 3 error),
	/// progress meter and preview plane.</summary>
	static VideoItem BuildVideoItem(Transform holder)
	{
		VideoItem item = Kit.Add<VideoItem>("VideoItem", holder, 0, 0);
		Kit.Box(item, 700, 500).center = new Vector3(0, 0, -10);
		Transform t = item.transform;
		item.previewplane = Kit.Add<MeshRenderer>("previewplane", t, 0, 0, 5);
		item.videoButton = Kit.Timeline("mc_videobutton", t, 0, 0, 200, 200, 4);
		item.progressMeter = Kit.Timeline("mc_progressmeter", t, 0, -200, 300, 20, 20);
		return item;
	}
}
