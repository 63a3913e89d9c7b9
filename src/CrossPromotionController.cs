/*
 * Runs a gated link to a store page. Init loads a config from configUrl, then raises OnInitialized
 * two frames later. While the button is shown and no gate is open, a touch whose nearest hit is
 * the button opens the gate. Opening raises OnCrossPromoActivated(true), reports a tracking event,
 * plays a click and asks the unlock screen for access. Access granted opens the config's "store"
 * endpoint and closes the gate, and closing the unlock screen also closes it. A pause raises
 * OnSleep(true); UpdateSleepStatus raises OnSleep(false) once afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using net.cape.crosspromotion.model;
using net.cape.crosspromotion.view.unlockscreen;

public class CrossPromotionController : MonoBehaviour
{
	[SerializeField]
	private string configUrl;
	[SerializeField]
	private GameObject button;
	[SerializeField]
	private UnlockScreen unlockScreen;

	private ConfigParser configParser;
	private bool isSleeping;

	public static CrossPromotionController Instance { get; private set; }

	public bool IsActive { get; private set; }

	public event EventHandler OnInitialized;
	public event Action<bool> OnCrossPromoActivated;
	public event Action<string, string> OnCrossPromoTracking;
	public event Action<bool> OnSleep;

	void Awake()
	{
		Instance = this;
		// The whole root hierarchy, including the button and unlock screen, survives level loads
		// with this controller.
		DontDestroyOnLoad(transform.root.gameObject);
		button.SetActive(false);
		unlockScreen.OnAccessGranted += HandleOnAccessGranted;
		unlockScreen.OnClose += HandleOnClose;
	}

	public void Init()
	{
		StartCoroutine(LoadConfig());
	}

	IEnumerator LoadConfig()
	{
		WWW www = new WWW(configUrl);
		yield return www;
		// GetConfigParser returns null until this line has run.
		configParser = new ConfigParser(www.text);
		// a local config loads at once: give the caller two frames to make its sleep handler before OnInitialized loads the next level
		yield return null;
		yield return null;
		if (OnInitialized != null)
		{
			OnInitialized(this, EventArgs.Empty);
		}
	}

	public ConfigParser GetConfigParser()
	{
		return configParser;
	}

	public void Show()
	{
		button.SetActive(true);
	}

	public void Hide()
	{
		button.SetActive(false);
	}

	void Update()
	{
		// Touches are ignored while the button is hidden or the gate is already open, so one touch
		// cannot open the gate twice.
		if (!button.activeSelf || IsActive)
		{
			return;
		}
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				Ray ray = Camera.main.ScreenPointToRay(touch.position);
				RaycastHit hit;
				// Only the nearest hit counts, so any collider in front of the button blocks the
				// touch.
				if (Physics.Raycast(ray, out hit) && hit.collider.gameObject == button)
				{
					Activate();
					return;
				}
			}
		}
	}

	private void Activate()
	{
		SetGateActive(true);
		Track("crosspromotion_button_pressed");
		CrossPromotionSoundPlayer.Instance().PlayClickOn();
		unlockScreen.Show();
		unlockScreen.RequestUnlock();
	}

	private void HandleOnAccessGranted(object sender, EventArgs e)
	{
		// Reads the "store" value from the config's end points, so the config must have finished
		// loading by now.
		Application.OpenURL(configParser.GetEndPoints().GetElementValue("store"));
		Track("crosspromotion_store_opened");
		SetGateActive(false);
	}

	private void HandleOnClose(object sender, EventArgs e)
	{
		SetGateActive(false);
	}

	private void SetGateActive(bool active)
	{
		IsActive = active;
		if (OnCrossPromoActivated != null)
		{
			OnCrossPromoActivated(active);
		}
	}

	private void Track(string trackingEvent)
	{
		if (OnCrossPromoTracking != null)
		{
			OnCrossPromoTracking(trackingEvent, string.Empty);
		}
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			isSleeping = true;
			if (OnSleep != null)
			{
				OnSleep(true);
			}
		}
	}

	public void UpdateSleepStatus()
	{
		// Raises OnSleep(false) only once per pause, because the flag is cleared first.
		if (isSleeping)
		{
			isSleeping = false;
			if (OnSleep != null)
			{
				OnSleep(false);
			}
		}
	}
}
