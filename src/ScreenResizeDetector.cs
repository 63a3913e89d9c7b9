/*
 * Lazily created singleton that compares the main camera's pixel size with the previous frame's
 * each frame and raises onResize when either dimension changed.
 */
using UnityEngine;

public class ScreenResizeDetector : MonoBehaviour {
	
	public delegate void ScreenResizeEvent();
	public event ScreenResizeEvent onResize;
	
	private Vector2 lastSize;
	
	private static ScreenResizeDetector _instance = null;
	
	public static ScreenResizeDetector instance
	{
		get
		{
			if (!Application.isPlaying) return null;
			// Finds or creates the holder object and keeps it across scene loads; once quitting
			// has begun, no new one is made.
			if (!_instance && !isQuitting) {
				
				GameObject obj = GameObject.Find("_ScreenResizeDetector");
				if (obj == null) {
					obj = new GameObject("_ScreenResizeDetector");
					obj.AddComponent<ScreenResizeDetector>();
				}
				
				_instance = obj.GetComponent<ScreenResizeDetector>();
				
				DontDestroyOnLoad(_instance);
			}
			
			return _instance;
		}
	}
	private static bool isQuitting = false;
	void OnApplicationQuit() { isQuitting = true; }
	
	public Camera camera {
		get {
			return Camera.main;
		}
	}
	
	void Start() {
		_instance = this;
	}
	
	void Update() {
		
		Camera cam = Camera.main;
		if(!cam) return;
		
		// lastSize starts at zero, so the first frame with a camera also raises onResize.
		if (lastSize.x != cam.pixelWidth || lastSize.y != cam.pixelHeight) {
			if (onResize!=null) onResize();
		}
		
		
		
		lastSize = new Vector2(cam.pixelWidth , cam.pixelHeight);
	}
}
