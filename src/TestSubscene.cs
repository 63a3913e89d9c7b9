/*
 * Returns from the test subscene to the teststart scene when GoToTestscene is called.
 */
using UnityEngine;

public class TestSubScene: MonoBehaviour
{
	public void GoToTestscene()
	{
		Application.LoadLevel("teststart");
	}
}
