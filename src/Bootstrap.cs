/*
 * Loads the crosspromotion scene additively at startup, initializes its controller and then
 * creates a sleep handler object. When the controller reports it is initialized, the splash scene
 * is loaded and the controller's tracking events are forwarded to analytics.
 */
using UnityEngine;
using System.Collections;

public class Bootstrap : MonoBehaviour
{
	void Start()
	{
		StartCoroutine(LoadCrosspromotion());
	}
	
	IEnumerator LoadCrosspromotion()
	{
		yield return Application.LoadLevelAdditiveAsync("crosspromotion");
		
		// The handler is attached before Init is called, so the event is caught even if Init
		// raises it right away.
		CrossPromotionController.Instance.OnInitialized += (object sender, System.EventArgs e) => {OnCrosspromotionInitialized();};
		
		CrossPromotionController.Instance.Init();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		CreateSleepHandler();
	}
	
	private void OnCrosspromotionInitialized()
	{
		Application.LoadLevel("scene_010_Splash");
		
		CrossPromotionController.Instance.OnCrossPromoTracking += OnCrosspromotionTrackingEvent;
	}
	
	
	private void CreateSleepHandler()
	{
		GameObject sleeper = new GameObject("sleepHandler");
		sleeper.AddComponent<SleepHandler>();
	}
	
	private void OnCrosspromotionTrackingEvent(string trackingEvent, string value)
	{
		Debug.Log("trackingEvent: " + trackingEvent);
		
		if(value != string.Empty)
		{
			Debug.Log("OnCrosspromotionTrackingEvent() ERROR.. value is not supported... value:  " + value);
		}
		
		CapeAnalytics.LogEvent(trackingEvent);
	}
}
