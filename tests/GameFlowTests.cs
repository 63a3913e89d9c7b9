/*
 * Each test starts a scene through the Harness, plays typed commands, and then checks clip labels,
 * objects found by name, audio state and printed output. Together they cover the boot order, the
 * splash on first and later playthroughs, scene jumps behind the loader curtain with kept or
 * fading music, the scene select menu, the cinema back arrow, tap decorations, analytics sessions
 * on Android and other platforms, and resize events. Some tests change static state (PlayerPrefs,
 * Application.platform, Screen.width, Main.num_playthroughs) that persists beyond the scene they
 * load.
 */
using UnityEngine;
using Xunit;
using static Harness;

public class GameFlowTests
{
	[Fact]
	public void BootLoadsTheSplashKeepsTheSleepHandlerAndForwardsTracking()
	{
		using (Harness h = new Harness().Start("Bootstrap"))
		{
			string output = h.Play("wait 0.5");
			// The crosspromotion scene must appear in the log before the splash scene.
			Assert.True(output.IndexOf("loaded crosspromotion") < output.IndexOf("loaded scene_010_Splash"));
			// Assert.True on a Unity object uses its bool conversion, so this passes only if the
			// sleep handler still exists after the splash has loaded.
			Assert.True(GameObject.Find("sleepHandler").GetComponent<SleepHandler>());
			Assert.True(CrossPromotionController.Instance);
			h.Play("wait 2.5");
			// Carriage returns are stripped so that the two-line expectation matches: first the
			// tracking event, then the matching call on the Android bridge.
			Assert.Contains("trackingEvent: crosspromotion_button_pressed\nAndroidJavaClass net.cape.CapeFlurryAnalytics.logEvent(crosspromotion_button_pressed)", h.Play("tap crosspromotion_button").Replace("\r", ""));
		}
	}

	[Fact]
	public void SplashWaitsOnFirstPlayThenPlayGoesToTheBoat()
	{
		using (Harness h = new Harness().Start("scene_010_Splash"))
		{
			h.Play("wait 1");
			Assert.Contains("logEvent(Scene_010_Splash)", h.Output);
			Assert.True(CapeAnalytics.SessionStarted());
			FlashMovieClip anim = Clip("mc_splash_anim");
			// The Harness constructor zeroed num_playthroughs, so this is a first play: the splash
			// holds on enter_first and is not playing yet.
			Assert.False(anim.isPlaying);
			Assert.Equal("enter_first", Label("mc_splash_anim"));
			h.Play("wait 1");
			Assert.Equal("idle", Label("mc_splash_anim"));
			h.Play("down mc_play");
			Assert.Equal("down", Label("mc_play"));
			h.Play("up");
			Assert.Equal("up", Label("mc_play"));
			Assert.Equal("end", Label("mc_splash_anim"));
			Assert.Contains("loaded scene_020_BuildBoat", h.Play("wait 3"));
		}
		using (Harness h = new Harness())
		{
			// This is set after the constructor has zeroed it but before Start, so the splash
			// reads it as a later playthrough and enters with "enter" rather than enter_first.
			Main.num_playthroughs = 1;
			h.Start("scene_010_Splash").Play("wait 0.2");
			Assert.Equal("enter", Label("mc_splash_anim"));
			Assert.Contains("loaded CinemaScene", h.Play("wait 1", "tap mc_tv_button", "wait 3"));
		}
	}

	[Fact]
	public void SceneShiftClosesTheCurtainCarriesOrDropsMusicAndOpens()
	{
		using (Harness h = new Harness().Start("scene_020_BuildBoat"))
		{
			h.Play("wait 0.5");
			AudioSource kept = Kit.Sound("snd_kept");
			// Once the sound is registered as permanent music, it must survive the jump; the test
			// checks it still exists after the load.
			Main.main.SetPermanentMusicObject(kept);
			Main.main.JumpToScene("scene_030_SailBoat");
			h.Play("wait 0.2");
			// About 0.2 s into the jump the curtain is closing and the scene select button is
			// gone; both come back once the new scene has loaded.
			Assert.Equal("close", Label("mc_loader"));
			Assert.False(GameObject.Find("mc_sceneselect_button"));
			Assert.Contains("loaded scene_030_SailBoat", h.Play("wait 0.5"));
			Assert.Equal("open", Label("mc_loader"));
			Assert.True(kept);
			Assert.True(GameObject.Find("mc_sceneselect_button"));
			Assert.Equal("scene_030_SailBoat", Main.currentScene);

			h.Play("wait 0.5");
			kept.volume = 1;
			// Passing the sound to the jump makes it fade during the change: its volume is below 1
			// at 0.4 s, it is destroyed by 1.4 s, and the permanent music slot is cleared.
			Main.main.JumpToScene("scene_040_PickupHay", kept);
			h.Play("wait 0.4");
			Assert.True(kept.volume < 1);
			h.Play("wait 1");
			Assert.False(kept);
			Assert.Null(Main.main.GetPermanentMusicObject());
		}
	}

	[Fact]
	public void SceneSelectOffersPlayedScenesAndClosesOnAMiss()
	{
		using (Harness h = new Harness().Start("scene_010_Splash"))
		{
			// The played flag is set before the menu opens, so the selector reads it when it
			// builds its buttons.
			PlayerPrefs.SetInt("scene_050_Crane", 1);
			h.Play("tap mc_play", "wait 3", "tap mc_sceneselect_button", "wait 0.6");
			Assert.Equal(1, (int)Clip("mc_btn30").curFrame);
			Assert.Equal(0, (int)Clip("mc_btn50").curFrame);
			Assert.DoesNotContain("JumpToScene", h.Play("tap scene_030_SailBoat", "wait 0.2"));
			Assert.True(GameObject.Find("pivot_sceneselect_colliders"));
			// A tap at 20, 20 misses every button, so the menu closes and plays its exit sequence.
			h.Play("tap 20 20");
			Assert.False(GameObject.Find("pivot_sceneselect_colliders"));
			Assert.Equal("exit", Label("mc_sceneselect"));

			// A tap on the collider pivot itself also counts as a miss and closes the menu.
			h.Play("wait 0.6", "tap mc_sceneselect_button", "wait 0.6", "tap pivot_sceneselect_colliders");
			Assert.False(GameObject.Find("pivot_sceneselect_colliders"));
			Assert.Contains("loaded scene_050_Crane", h.Play("wait 0.6", "tap mc_sceneselect_button", "wait 0.6", "tap scene_050_Crane", "wait 2"));
		}
	}

	[Fact]
	public void CinemaBackArrowReturnsToTheSplash()
	{
		using (Harness h = new Harness().Start("scene_010_Splash"))
		{
			h.Play("wait 1");
			Main.main.JumpToScene("CinemaScene");
			h.Play("wait 2");
			Assert.Equal("appear", Label("mc_backarrow"));
			Assert.False(GameObject.Find("mc_sceneselect_button"));
			Assert.Contains("loaded scene_010_Splash", h.Play("tap mc_backarrow", "wait 2"));
			Assert.Equal("disappear", Label("mc_backarrow"));
		}
	}

	[Fact]
	public void DecorationPlaysOnTapResumesItsLoopAndIgnoresTapsBehindTheGate()
	{
		using (Harness h = new Harness().Start("Bootstrap"))
		{
			h.Play("wait 3", "tap mc_splash_bird");
			Assert.Equal("click", Label("mc_splash_bird"));
			Assert.True(GameObject.Find("snd_bird").GetComponent<AudioSource>().isPlaying);
			h.Play("wait 1");
			FlashMovieClip bird = Clip("mc_splash_bird");
			Assert.Equal("idle", bird.curPlayingSequenceName);
			Assert.True(bird.isPlaying);
			// With the click sound removed, a tap must still play the clip, return it to idle and
			// record no engine exception.
			Harness.Find<PlayAnimOnClick>("mc_splash_bird").sndClick = null;
			h.Play("tap mc_splash_bird", "wait 1");
			Assert.Equal("idle", bird.curPlayingSequenceName);
			Assert.Equal(0, EngineHost.Exceptions);

			// Once the cross-promotion button has been tapped, later taps on the bird and on play
			// have no effect.
			h.Play("tap crosspromotion_button", "tap mc_splash_bird");
			Assert.Equal("idle", bird.curPlayingSequenceName);
			Assert.NotEqual("end", Label("mc_splash_anim"));
			h.Play("tap mc_play");
			Assert.NotEqual("end", Label("mc_splash_anim"));
		}
	}

	[Fact]
	public void AnalyticsSessionTogglesAndGoesThroughTheBridgeOnAndroid()
	{
		using (Harness h = new Harness().Start("scene_010_Splash"))
		{
			// The session the splash started is ended first, so the init lines counted below come
			// only from these calls.
			CapeAnalytics.EndSession();
			int mark = h.Output.Length;
			CapeAnalytics.StartSession("key-1");
			CapeAnalytics.StartSession("key-1");
			CapeAnalytics.LogEvent("event-1");
			CapeAnalytics.OnAppPause();
			Assert.False(CapeAnalytics.SessionStarted());
			CapeAnalytics.OnAppPause();
			Assert.True(CapeAnalytics.SessionStarted());
			Assert.Equal("key-1", CapeAnalytics.GetSessionID);
			string output = h.Output.Substring(mark);
			// Splitting on the init text gives 3 pieces, which means exactly 2 init calls among
			// the two starts and the resume after the second pause.
			Assert.Equal(3, output.Split(".init(key-1, True)").Length);
			Assert.Contains("logEvent(event-1)", output);
			Assert.Contains("onEndSession()", output);

			Application.platform = RuntimePlatform.IPhonePlayer;
			int printed = h.Output.Length;
			CapeAnalytics.EndSession();
			CapeAnalytics.StartSession("key-2");
			CapeAnalytics.LogEvent("event-2");
			Assert.True(CapeAnalytics.SessionStarted());
			// On iPhone the session still toggles, but nothing is sent through the Android bridge.
			Assert.DoesNotContain("AndroidJavaClass", h.Output.Substring(printed));
		}
	}

	[Fact]
	public void ScreenResizeDetectorReportsANewPixelSize()
	{
		using (Harness h = new Harness().Start("scene_010_Splash"))
		{
			int resized = 0;
			ScreenResizeDetector.instance.onResize += () => resized++;
			h.Play("wait 0.2");
			// The count after the first 0.2 s is taken as the baseline, so any reports made during
			// startup don't affect the checks that follow.
			int first = resized;
			h.Play("wait 0.2");
			Assert.Equal(first, resized);
			Screen.width = 800;
			try
			{
				h.Play("wait 0.1");
				Assert.Equal(first + 1, resized);
			}
			finally
			{
				// The default width is restored even if the assertion fails, so later tests see
				// the standard screen size.
				Screen.width = 1024;
			}
		}
	}
}
