// The Player's cross-promotion scenes: the controller with its promotion button, parental gate and sounds,
// and the two test scenes. Art is a blank placeholder.
using net.cape.crosspromotion.view.unlockscreen;
using UnityEngine;

public static class CrossPromotionScenes
{
	public static void Register(string config)
	{
		EngineHost.RegisterScene("crosspromotion", () => BuildCrossPromotion(config));
		EngineHost.RegisterScene("teststart", BuildTestStart);
		EngineHost.RegisterScene("testsubscene", BuildTestSubscene);
	}

	static void BuildCrossPromotion(string config)
	{
		GameObject root = new GameObject("CrossPromotion");
		root.SetActive(false);
		Transform t = root.transform;
		CrossPromotionController controller = root.AddComponent<CrossPromotionController>();
		Kit.Set(controller, "configUrl", config);
		GameObject button = Kit.Obj("crosspromotion_button", t, 80, 690, -500);
		Kit.Box(button.transform, 120, 120);
		Kit.Set(controller, "button", button);

		GameObject gate = Kit.Obj("UnlockScreen", t, 512, 384, -600);
		gate.AddComponent<UIWidget>();
		UnlockScreen unlockScreen = gate.AddComponent<UnlockScreen>();
		Kit.Set(unlockScreen, "_questionText", Kit.Add<UILabel>("question_label", gate.transform, 0, 150));
		Kit.Set(unlockScreen, "_answerText", Kit.Add<UILabel>("answer_label", gate.transform, 0, 0));
		Kit.Set(unlockScreen, "_answerButton", Trigger("answer_button", gate.transform, 0, -150));
		Kit.Set(unlockScreen, "_closeButton", Trigger("close_button", gate.transform, 300, 250));
		Kit.Set(controller, "unlockScreen", unlockScreen);

		CrossPromotionSoundPlayer sounds = Kit.Add<CrossPromotionSoundPlayer>("crosspromotion_sounds", t, 0, 0);
		Kit.Set(sounds, "clickOn", Kit.Add<AudioSource>("snd_click_on", sounds.transform, 0, 0));
		Kit.Set(sounds, "clickOff", Kit.Add<AudioSource>("snd_click_off", sounds.transform, 0, 0));
		root.SetActive(true);
	}

	static UIEventTrigger Trigger(string name, Transform parent, float x, float y)
	{
		UIEventTrigger trigger = Kit.Add<UIEventTrigger>(name, parent, x, y, -10);
		Kit.Box(trigger, 120, 80);
		return trigger;
	}

	static void BuildTestStart()
	{
		Kit.SceneCamera();
		TestStart test = Kit.Add<TestStart>("TestStart", null, 0, 0);
		EventDelegate.Add(Trigger("btn_subscene", null, 512, 200).onClick, test.GoToSubscene);
	}

	static void BuildTestSubscene()
	{
		Kit.SceneCamera();
		TestSubScene test = Kit.Add<TestSubScene>("TestSubScene", null, 0, 0);
		EventDelegate.Add(Trigger("btn_teststart", null, 512, 200).onClick, test.GoToTestscene);
	}
}
