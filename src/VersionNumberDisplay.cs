using UnityEngine;

public class VersionNumberDisplay : MonoBehaviour {

	MeshRenderer mr;

	// Use this for initialization
	void Start () {
		mr = GetComponent<MeshRenderer>();
		GetComponent<TextMesh>().text = (FenlatiaCinema.VIDEODLC_VERSION).ToString();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.touchCount>=5)
		{
			mr.enabled = true;
		}
		else{
			mr.enabled = false;
		}
	}
}
