/*
 * Test entry scene: loads and initializes the crosspromotion controller when none exists,
 * otherwise shows the existing one, and hides it before switching to the test subscene.
 */
using UnityEngine;
using System.Collections;
public class TestStart: MonoBehaviour
{
	
	void Start()
	{
		// The additive load, Init and sleep handler creation happen only when no controller
		// instance exists yet.
		if(!CrossPromotionController.Instance)
		{
			StartCoroutine(LoadCrosspromotion());
		}
		else
		{
			CrossPromotionController.Instance.Show();	
		}
	}
	
	public void GoToSubscene()
	{
		CrossPromotionController.Instance.Hide();
		Application.LoadLevel("testsubscene");
	}
	
	IEnumerator LoadCrosspromotion()
	{
		yield return Application.LoadLevelAdditiveAsync("crosspromotion");
		CrossPromotionController.Instance.OnInitialized += (object sender, System.EventArgs e) => {OnCrosspromotionInitialized();};
		
		CrossPromotionController.Instance.Init();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		CreateSleepHandler();
	}
	
	private void OnCrosspromotionInitialized()
	{
		CrossPromotionController.Instance.Show();
	}
	
	
	
	private void CreateSleepHandler()
	{
		GameObject sleeper = new GameObject("sleepHandler");

		sleeper.AddComponent<SleepHandler>();
	}
}
