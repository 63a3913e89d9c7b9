/*
 * Drives the cross-promotion parental gate through the harness: the button opens a gate with an
 * arithmetic question, each tap on the answer button raises the shown answer, and after a wait
 * only the right answer opens the store, while a wrong answer or the close button just closes the
 * gate. Further tests check that a pause and resume reload the test start scene once, that the
 * test scenes switch back and forth with the button shown only in the start scene, and that the
 * shipped config names its endpoints.
 */
using System.IO;
using net.cape.crosspromotion.model;
using UnityEngine;
using Xunit;
using static Harness;

public class CrossPromotionTests
{
	/// <summary>
	/// Splits "a op b" on spaces: "3 + 4" gives 7, and any operator other than "+" or "-" is taken
	/// as multiplication.
	/// </summary>
	static int Answer(string question)
	{
		string[] w = question.Split(' ');
		int a = int.Parse(w[0]), b = int.Parse(w[2]);
		return w[1] == "+" ? a + b : (w[1] == "-" ? a - b : a * b);
	}

	static string OpenGate(Harness h)
	{
		h.Play("wait 3");
		string output = h.Play("tap crosspromotion_button", "wait 0.5");
		Assert.Contains("logEvent(crosspromotion_button_pressed)", output);
		Assert.True(CrossPromotionController.Instance.IsActive);
		Assert.Equal("exit", Label("mc_tv_holder"));
		return Harness.Find<UILabel>("question_label").text;
	}

	[Fact]
	public void RightAnswerOpensTheStoreAndClosesTheGate()
	{
		using (Harness h = new Harness().Start("Bootstrap"))
		{
			int answer = Answer(OpenGate(h));
			for (int i = 0; i < answer; i++) h.Play("tap answer_button");
			Assert.Equal(answer.ToString(), Harness.Find<UILabel>("answer_label").text);
			string output = h.Play("wait 4.5");
			Assert.Contains("OpenURL: market://search?q=pub:Example", output);
			Assert.Contains("logEvent(crosspromotion_store_opened)", output);
			Assert.False(CrossPromotionController.Instance.IsActive);
			Assert.Contains(Label("mc_tv_holder"), new[] { "enter", "idle" });
		}
	}

	[Fact]
	public void WrongAnswerOrCloseButtonClosesWithoutTheStore()
	{
		using (Harness h = new Harness().Start("Bootstrap"))
		{
			int answer = Answer(OpenGate(h));
			for (int i = 0; i <= answer; i++) h.Play("tap answer_button");
			// The shown answer wraps at 10: with an answer of 9, ten taps show 0.
			Assert.Equal(((answer + 1) % 10).ToString(), Harness.Find<UILabel>("answer_label").text);
			string output = h.Play("wait 4.5");
			Assert.DoesNotContain("OpenURL", output);
			Assert.False(CrossPromotionController.Instance.IsActive);

			OpenGate(h);
			output = h.Play("tap close_button", "wait 0.5");
			Assert.DoesNotContain("OpenURL", output);
			Assert.False(CrossPromotionController.Instance.IsActive);
			// After closing, the close button is scaled down to nothing.
			Assert.Equal(0f, GameObject.Find("close_button").transform.lossyScale.x);
		}
		using (Harness h = new Harness().Start("Bootstrap"))
		{
			h.Play("wait 3");
			// Keeps the first scene's clip so the test can check that closing the gate later
			// leaves this old clip at "exit" while the reloaded holder enters or idles.
			FlashMovieClip left = Clip("mc_tv_holder");
			Assert.Contains("loaded scene_010_Splash", h.Play("tap mc_tv_button", "wait 3", "tap mc_backarrow", "wait 3"));
			OpenGate(h);
			h.Play("tap close_button", "wait 0.5");
			Assert.Equal("exit", left.curPlayingSequenceName);
			Assert.Contains(Label("mc_tv_holder"), new[] { "enter", "idle" });
		}
	}

	[Fact]
	public void WakeAfterPauseLoadsTestStartOnce()
	{
		using (Harness h = new Harness().Start("Bootstrap"))
		{
			h.Play("wait 1");
			Assert.True(GameObject.Find("sleepHandler"));
			// A resume without a pause before it loads nothing.
			Assert.DoesNotContain("loaded teststart", h.Play("resume", "wait 0.5"));
			string output = h.Play("pause", "resume", "wait 1");
			// Splitting on the text gives one more part than it has occurrences, so this asserts
			// exactly one load.
			Assert.Equal(1, output.Split("loaded teststart").Length - 1);
			Assert.DoesNotContain("_isSleeping:False", h.Play("tap btn_subscene", "wait 0.5"));
		}
	}

	[Fact]
	public void TestScenesShowTheButtonAndGoBackAndForth()
	{
		using (Harness h = new Harness().Start("teststart"))
		{
			Assert.Contains("loaded crosspromotion", h.Play("wait 0.5"));
			Assert.True(GameObject.Find("crosspromotion_button"));
			Assert.Contains("loaded testsubscene", h.Play("tap btn_subscene", "wait 0.2"));
			Assert.False(GameObject.Find("crosspromotion_button"));
			Assert.Contains("loaded teststart", h.Play("tap btn_teststart", "wait 0.2"));
			Assert.True(GameObject.Find("crosspromotion_button"));
		}
	}

	[Fact]
	public void ConfigNamesTheEndPoints()
	{
		EndPoints eps = new ConfigParser(File.ReadAllText(Harness.ShippedConfig)).GetEndPoints();
		Assert.Equal("https://wwwsecure.contentservice.example/services/contentpromotionapi", eps.GetElementValue("contentpromotion"));
		Assert.EndsWith("video.json/", eps.GetElementValue("videourls"));
		// A name the config does not hold gives null.
		Assert.Null(eps.GetElementValue("missing"));
	}
}
