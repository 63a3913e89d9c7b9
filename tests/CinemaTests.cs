/*
 * Runs the video catalogue end to end against a local content server. The constructor writes three
 * fake videos with previews into a temp folder, starts ContentServer on a free loopback port, and
 * writes a config that points the promotion and video-info endpoints at it; Dispose stops the
 * server and deletes the folder. Most tests start the harness from Bootstrap with that config,
 * enter the cinema through the TV button, and then check where items sit on screen, which files
 * landed in the harness data "videos" folder, what PlayerPrefs recorded and what was logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using ContentService;
using UnityEngine;
using Xunit;
using static Harness;

public class CinemaTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own folder and server and
	/// shares no files with the others.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "cinematest-" + Guid.NewGuid().ToString("N"));
	readonly string config;
	readonly ContentServer server = new ContentServer();

	public CinemaTests()
	{
		foreach (string video in new[] { "animals/cat", "animals/dog", "trains/loco" })
		{
			// GetDirectoryName("animals/cat") gives "animals", so this creates the category
			// folders; each file holds its own path as text so tests can tell which copy was
			// saved.
			Directory.CreateDirectory(Path.Combine(folder, Path.GetDirectoryName(video)));
			File.WriteAllText(Path.Combine(folder, video + ".mp4"), "movie " + video);
			File.WriteAllText(Path.Combine(folder, video + ".png"), "picture " + video);
		}
		int port = FreePort();
		server.Start(port, folder);
		config = Path.Combine(folder, "crosspromotion.xml");
		// The "videourls" endpoint ends in a slash here, while the garbled config below leaves it
		// off.
		File.WriteAllText(config, "<config><endpoints><endpoint name=\"contentpromotion\">http://127.0.0.1:" + port + "/services/contentpromotionapi</endpoint>"
			+ "<endpoint name=\"videourls\">http://127.0.0.1:" + port + "/mediaplayer/api/video.json/</endpoint></endpoints></config>");
	}

	static int FreePort()
	{
		// Binding to port 0 lets the OS pick a free port, which is read and then released for the
		// server to take.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		return port;
	}

	/// <summary>Answers each path from the table on 127.0.0.1, 404 otherwise: for answers the content service stand-in never gives.</summary>
	static HttpListener Serve(string url, Dictionary<string, string> answers)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url + "/");
		listener.Start();
		new Thread(() =>
		{
			try
			{
				// GetContext throws once the listener is closed, and the empty catch then ends the
				// thread, so the caller must Close the returned listener.
				while (true)
				{
					HttpListenerContext c = listener.GetContext();
					string body;
					// On a miss body stays null and the answer is a 404 with an empty body.
					c.Response.StatusCode = answers.TryGetValue(c.Request.Url.AbsolutePath, out body) ? 200 : 404;
					byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
					c.Response.OutputStream.Write(bytes, 0, bytes.Length);
					c.Response.Close();
				}
			}
			catch (Exception)
			{
				// stopped
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(folder, true);
	}

	static string Enter(Harness h)
	{
		// Returns the combined output of the wait, the tap on the TV button and the load of the
		// cinema scene.
		return h.Play("wait 3", "tap mc_tv_button", "wait 2");
	}

	static List<VideoItem> Items()
	{
		// Only active clones count, in the order AllObjects yields them; Row and Button rely on
		// that order.
		return EngineHost.AllObjects.Where(g => g.name == "VideoItem(Clone)" && g.activeInHierarchy).Select(g => g.GetComponent<VideoItem>()).ToList();
	}

	static string Row()
	{
		// For example, "512 1372 2232" is three items 860 apart with the first centred on a
		// 1024-wide screen.
		return string.Join(" ", Items().Select(v => Math.Round(v.transform.position.x)));
	}

	static int Button(int item)
	{
		// From the tests below: frame 1 after a tap, 3 after a failed download, 0 when idle.
		return (int)Items()[item].videoButton.curFrame;
	}

	static string[] Saved(Harness h)
	{
		return Directory.GetFiles(Path.Combine(h.Data, "videos")).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
	}

	static string Movie(Harness h, string name)
	{
		return "PlayFullScreenMovie: " + h.Data + "/videos/" + name + ".mp4";
	}

	static void DownloadAndQuit(Harness h)
	{
		Enter(h);
		// The point 512 384 hits the centred first item, the cat video.
		Assert.Contains("PlayFullScreenMovie", h.Play("tap 512 384", "wait 2"));
		// Without this the saved video list would not reach the next Start.
		PlayerPrefs.Save(); // as the Player does on quit
		Assert.Equal(0, EngineHost.Exceptions);
	}

	/// <summary>Every video of every category becomes one item in a row, its preview saved.</summary>
	[Fact]
	public void CatalogueListsEachVideoInARowWithItsPreview()
	{
		using (Harness h = new Harness().Start("Bootstrap", config))
		{
			Assert.Contains("loaded CinemaScene", Enter(h));
			// Three items from two categories: animals gives cat and dog, trains gives loco.
			Assert.Equal("512 1372 2232", Row());
			Assert.Equal(new[] { "cat.png", "dog.png", "loco.png" }, Saved(h));
			Assert.Equal("picture trains/loco", File.ReadAllText(Path.Combine(h.Data, "videos", "loco.png")));
			Assert.False(GameObject.Find("mc_loading"));
			Assert.Equal(0, (int)Clip("mc_screenbg").curFrame);
		}
	}

	/// <summary>A category list that fails and a video info without a preview are skipped; the rest is listed.</summary>
	[Fact]
	public void CatalogueSkipsAFailedListAndAnInfoWithoutAPreview()
	{
		string url = "http://127.0.0.1:" + FreePort();
		// Nothing answers "/list/gone", so that list fails with a 404.
		var lists = new[] { new { Uri = url + "/list/gone", HeaderText = "gone" }, new { Uri = url + "/list/farm", HeaderText = "farm" } };
		HttpListener service = Serve(url, new Dictionary<string, string>
		{
			{ ContentServer.PromotionListPath, JsonSerializer.Serialize(new { PromotionLists = lists }) },
			{ "/list/farm", "{\"Content\": [{\"Id\": \"bare\"}, {\"Id\": \"cow\"}]}" },
			{ "/info/bare", "<video id=\"bare\"/>" },
			{ "/info/cow", "<video id=\"cow\"><preview>" + url + "/cow.png</preview><format type=\"Mp4\" quality=\"High\">" + url + "/cow.mp4</format></video>" },
			{ "/cow.png", "picture cow" },
		});
		string garbled = Path.Combine(folder, "garbled.xml");
		File.WriteAllText(garbled, "<config><endpoints><endpoint name=\"contentpromotion\">" + url + "/services/contentpromotionapi</endpoint>"
			+ "<endpoint name=\"videourls\">" + url + "/info</endpoint></endpoints></config>");
		try
		{
			using (Harness h = new Harness().Start("Bootstrap", garbled))
			{
				Enter(h);
				Assert.Equal("512", Row());
				Assert.Equal(new[] { "cow.png" }, Saved(h));
				Assert.False(GameObject.Find("mc_loading"));
			}
		}
		finally
		{
			service.Close();
		}
	}

	/// <summary>A tap downloads, saves, records and plays the video; a second tap plays the saved file.</summary>
	[Fact]
	public void TappingAnItemDownloadsSavesRecordsAndPlaysIt()
	{
		using (Harness h = new Harness().Start("Bootstrap", config))
		{
			Enter(h);
			h.Play("tap 512 384");
			Assert.Equal(1, Button(0));
			string output = h.Play("wait 0.3");
			Assert.Equal("godark", Label("mc_darkener"));
			output += h.Play("wait 1");
			// The log names the category header and then the saved file being played; Replace
			// removes carriage returns so the line break matches.
			Assert.Contains("logEvent(VideoDLC play animals)\n" + Movie(h, "cat"), output.Replace("\r", ""));
			Assert.Equal("golight", Label("mc_darkener"));
			Assert.Equal(0, Button(0));
			Assert.Equal("movie animals/cat", File.ReadAllText(Path.Combine(h.Data, "videos", "cat.mp4")));
			// All three listed videos are recorded, but only the cat is flagged as downloaded.
			Assert.Equal(3, PlayerPrefs.GetInt("VideoDLCnumVideos"));
			Assert.Equal("cat.mp4 cat.png animals 1", PlayerPrefs.GetString("VideoDLC0Video") + " " + PlayerPrefs.GetString("VideoDLC0Preview") + " " + PlayerPrefs.GetString("VideoDLC0HeaderTxt") + " " + PlayerPrefs.GetInt("VideoDLC0IsDownloaded"));
			Assert.Equal("loco.mp4 0", PlayerPrefs.GetString("VideoDLC2Video") + " " + PlayerPrefs.GetInt("VideoDLC2IsDownloaded"));

			// With the server copy gone, the second tap can only play the saved file.
			File.Delete(Path.Combine(folder, "animals", "cat.mp4"));
			Assert.Contains(Movie(h, "cat"), h.Play("tap 512 384", "wait 1.5"));
		}
	}

	/// <summary>A slow drag snaps the nearest item to the centre, a fast swipe moves one on, a moved-away item does not play.</summary>
	[Fact]
	public void DraggingTheRowSnapsTheNearestItemAndCancelsAMovedAwayPlay()
	{
		using (Harness h = new Harness().Start("Bootstrap", config))
		{
			Enter(h);
			// While the finger is held the row follows it: moving from 512 to 50 shifts every item
			// by -462 and nothing snaps.
			h.Play("down 512 384", "move 400 384", "move 250 384", "move 50 384", "wait 0.5");
			Assert.Equal("50 910 1770", Row());
			h.Play("up", "wait 1");
			// On release the item at 910 is 398 from the centre and the one at 50 is 462 away, so
			// the item at 910 snaps to 512.
			Assert.Equal("-348 512 1372", Row());
			// A quick 150 px swipe is too short to make the next item nearest, yet it still moves
			// the row on by one.
			h.Play("down 512 384", "move 362 384", "up", "wait 1");
			Assert.Equal("-1208 -348 512", Row());

			// Finger 1 drags the row 400 px left while finger 0 taps an item; releasing finger 1
			// snaps the row back, and the tapped item, now moved away, does not play.
			h.Play("down 512 700 1", "move 112 700 1", "wait 0.5", "down 112 384 0", "up 0");
			Assert.Equal(1, Button(2));
			string output = h.Play("up 1", "wait 2");
			Assert.DoesNotContain("PlayFullScreenMovie", output);
			Assert.Equal("-348 512 1372", Row());
			Assert.Equal(0, Button(2));
		}
	}

	/// <summary>With the service gone, a new start lists the downloaded video from the saved list and plays it.</summary>
	[Fact]
	public void OfflineCatalogueListsTheDownloadedVideos()
	{
		using (Harness h = new Harness().Start("Bootstrap", config))
		{
			DownloadAndQuit(h);
			// Restarting with the server stopped makes the config load fail, so only the saved
			// list is left to fill the row.
			server.Stop();
			string output = Enter(h.Start("Bootstrap", config));
			Assert.Contains("configuration load error", output);
			Assert.Contains("Num videos found: 1", output);
			Assert.Equal("512", Row());
			// Frame 0 of the screen background means videos are shown; frame 1, as in the offline
			// test, means none.
			Assert.Equal(0, (int)Clip("mc_screenbg").curFrame);
			Assert.Contains(Movie(h, "cat"), h.Play("tap 512 384", "wait 1.5"));
		}
	}

	/// <summary>The version text shows only while five fingers touch.</summary>
	[Fact]
	public void FiveFingersShowTheVersion()
	{
		using (Harness h = new Harness().Start("CinemaScene"))
		{
			MeshRenderer version = Harness.Find<MeshRenderer>("VersionNumber");
			// Four fingers are not enough to show the version text.
			h.Play("wait 0.1", "down 100 740 0", "down 250 740 1", "down 400 740 2", "down 550 740 3");
			Assert.False(version.enabled);
			h.Play("down 700 740 4");
			Assert.True(version.enabled);
			Assert.Equal("1.01", Harness.Find<TextMesh>("VersionNumber").text);
			h.Play("up 4", "wait 0.1");
			Assert.False(version.enabled);
		}
	}

	/// <summary>A failed download shows the error frame, saves nothing, and returns to idle so a later tap tries again.</summary>
	[Fact]
	public void FailedDownloadShowsTheErrorFrameAndReturnsToIdle()
	{
		using (Harness h = new Harness().Start("Bootstrap", config))
		{
			Enter(h);
			// Deleting the server's file makes the download fail.
			File.Delete(Path.Combine(folder, "animals", "cat.mp4"));
			string output = h.Play("tap 512 384", "wait 0.2");
			Assert.Contains("Error downloading movie http://127.0.0.1:", output);
			Assert.Equal(3, Button(0));
			output += h.Play("wait 3");
			Assert.DoesNotContain("PlayFullScreenMovie", output);
			Assert.Equal(0, Button(0));
			Assert.False(File.Exists(Path.Combine(h.Data, "videos", "cat.mp4")));
			// A failed download records no video at all.
			Assert.Equal(0, PlayerPrefs.GetInt("VideoDLCnumVideos"));

			// Putting the file back shows that the item went back to idle and a new tap downloads
			// again.
			File.WriteAllText(Path.Combine(folder, "animals", "cat.mp4"), "movie");
			Assert.Contains(Movie(h, "cat"), h.Play("tap 512 384", "wait 1.5"));
		}
	}

	/// <summary>Offline with nothing saved, or with the saved file gone, shows the "no videos" frame.</summary>
	[Fact]
	public void OfflineWithoutSavedFilesShowsTheNoVideosFrame()
	{
		// Started without Bootstrap and a config, the scene loads no configuration and has nothing
		// saved.
		using (Harness h = new Harness().Start("CinemaScene"))
		{
			string output = h.Play("wait 0.5");
			Assert.Contains("configuration load error", output);
			Assert.Contains("Num videos found: 0", output);
			Assert.Equal(1, (int)Clip("mc_screenbg").curFrame);
			Assert.False(GameObject.Find("mc_loading"));

			h.Start("Bootstrap", config);
			DownloadAndQuit(h);
			// The saved list still names the cat, but a missing file does not count.
			File.Delete(Path.Combine(h.Data, "videos", "cat.mp4"));
			Assert.Contains("Num videos found: 0", h.Start("CinemaScene").Play("wait 0.5"));
			Assert.Equal(1, (int)Clip("mc_screenbg").curFrame);
		}
	}

	/// <summary>A new start takes previews from the saved files and deletes the files of videos no longer offered.</summary>
	[Fact]
	public void NewStartUsesSavedPreviewsAndRemovesFilesOfVideosGone()
	{
		using (Harness h = new Harness().Start("Bootstrap", config))
		{
			DownloadAndQuit(h);
			// With its mp4 and png gone the cat is no longer offered, so its saved files are
			// removed; the dog keeps its saved preview even though the server lost it, and no
			// error is logged.
			foreach (string f in new[] { "cat.mp4", "cat.png", "dog.png" }) File.Delete(Path.Combine(folder, "animals", f));
			string output = Enter(h.Start("Bootstrap", config));
			Assert.Equal("512 1372", Row());
			Assert.DoesNotContain("on error occurred", output);
			Assert.Equal(new[] { "dog.png", "loco.png" }, Saved(h));
		}
	}
}
