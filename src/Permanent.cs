using UnityEngine;

public class Permanent : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
	{
	
	}
}
