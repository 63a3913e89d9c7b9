/*
 * Stays across scene loads and asks the crosspromotion controller to refresh its sleep status
 * whenever a level loads or the app resumes. It reloads the teststart scene when the controller
 * reports it is not sleeping.
 */
using UnityEngine;
using System.Collections;

public class SleepHandler : MonoBehaviour
{
	
	private IEnumerator	updateSleepStatus;
	
	// Use this for initialization
	void Start ()
	{
		DontDestroyOnLoad(this);
		CrossPromotionController.Instance.OnSleep += (bool _isSleeping) => {OnSleep(_isSleeping);};
		StartSleepUpdater();
	}
	
	void OnApplicationFocus(bool _focus)
	{
	}
	
	
	void OnApplicationPause(bool _paused)
	{
		Debug.LogWarning("Pause... _paused:" + _paused);
		
		// The status is refreshed only on resume, not when pausing.
		if(!_paused)
		{
			CrossPromotionController.Instance.UpdateSleepStatus();
		}
		
	}
	
	private void StartSleepUpdater()
	{
		updateSleepStatus = UpdateSleepStatus();
		StartCoroutine(updateSleepStatus);
	}
	
	private void StopSleepUpdater()
	{
		if(updateSleepStatus != null)
		{
			StopCoroutine(updateSleepStatus);
		}
	}
	
	private IEnumerator UpdateSleepStatus()
	{
		yield return new WaitForSeconds(10);
	}
	
	void OnLevelWasLoaded(int level)
	{
		CrossPromotionController.Instance.UpdateSleepStatus();
	}
	
	
	private void OnSleep(bool _isSleeping)
	{
		Debug.LogWarning("SleepHandler: OnSleep... _isSleeping:" + _isSleeping);
		if(!_isSleeping)
		{
			Application.LoadLevel("teststart");
		}
	}
	
	
	
}
