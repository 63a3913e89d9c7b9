/*
 * Turns the attached movie clip into a touch button. Each new input point is raycast, and a hit on
 * this object's collider plays the press animation and can send a "_down" message to parents. Each
 * frame, touchList tracks live touches and adds up the world distance they travel. A release that
 * moved under 20 units on a hit item sends a "_up" message upward. Once onlyOnce is set and the
 * button was touched, all processing stops.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes any movieclip a button
/// </summary>
public class ButtonTouchEvents : MonoBehaviour
{
	/// <summary>
	/// Per-touch state from press to release; accDist and accTime grow each frame in
	/// loopExistingTouches.
	/// </summary>
	public class TouchData
	{
		public int id;
		public float spawnCount = 0;
		public float accTime = 0;
		public float lastSpawnTime = 0;
		public int dragItemIdx = 0;
		public float accDist;
		public string hitItemName = string.Empty;
		
		public Utils.UtilTouch utilTouch = null;
		public Vector3 lastPos = new Vector3(0,0,0);
	}
	
	
	// feedback
	public bool 		touched = false;
	public bool			onlyOnce = false;
	
	public string		animName = string.Empty;
	public string		idleAnimName = string.Empty;
	public bool			sendEvent = false;
	
	// temp
	private float idleTimeCountDown = 5;
	
	public bool blockInput = false;
	
	public List<TouchData> touchList;

	void Start ()
	{	
		touchList = new List<TouchData>();
	}
	// Update is called once per frame
	void Update ()
	{
		if(touched && onlyOnce)
		{
			//button inactive
			return;
		}
		
		if(touchList == null) return;
		
		loopExistingTouches();
		checkTouchInput();
	}
	
	/// <summary>
	/// Projects a screen point onto the plane z = -1 and returns the world point where the camera
	/// ray meets it.
	/// </summary>
	Vector3 toWorldCoord(Vector2 _vec)
	{
		Plane halfPlane = new Plane(new Vector3(0,0,-1), new Vector3(100,100,-1));
        Ray ray = Camera.mainCamera.ScreenPointToRay(_vec);
        float distToPlane = 0;
	 	halfPlane.Raycast(ray, out distToPlane);
	 	Vector3 a = ray.origin + (ray.direction * distToPlane);
	 	
	 	return a;
	}
	
	void startNewTouch(TouchData _td)
	{
		
		Vector2 pos2d = _td.utilTouch.GetPoint();
		Vector3 posWorld = toWorldCoord(pos2d);
		
		Ray ray = Camera.mainCamera.ScreenPointToRay(pos2d);	
		
		RaycastHit[] hits;
		
		FlashMovieClip fmc = GetComponent<FlashMovieClip>();
		
		hits = Physics.RaycastAll (ray);
		
		foreach(RaycastHit hit in hits)
		{
			// Of all objects under the ray, only this object's own collider counts, and only while
			// its clip is visible.
			if(hit.collider == collider && fmc.visible)
			{
				if(animName != string.Empty)
				{
					fmc.play(animName, false, false);
				}
				
				if(sendEvent)
				{
					gameObject.SendMessageUpwards("ButtonEvents", hit.collider.name + "_down");
				}
				
				touched = true;
				
				
				_td.dragItemIdx = 0;
				_td.hitItemName = hit.collider.name;
				_td.spawnCount = 0;
				_td.accDist = 0;
				
				_td.lastPos = new Vector3(posWorld.x, posWorld.y, posWorld.z);
			}
		}
	}
	
	void loopExistingTouches()
	{
		foreach(TouchData _td in touchList)
		{
			Vector2 pos2d = _td.utilTouch.GetPoint();
			Vector3 posWorld = toWorldCoord(pos2d);
			
			Vector2 dist = new Vector2(posWorld.x - _td.lastPos.x, posWorld.y - _td.lastPos.y);
			_td.lastPos = new Vector3(posWorld.x, posWorld.y, posWorld.z);
			_td.accDist += dist.magnitude;
			_td.accTime++;
		}
	}
	
	void endTouch(TouchData _td)
	{
		print (" endTouch      _td.accDist :" + _td.accDist);
		
		// Counts as a tap only if the touch moved less than 20 world units in total and started on
		// this button; hitItemName stays empty for touches that missed.
		if(_td.accDist < 20 && _td.hitItemName != string.Empty)
		{
			gameObject.SendMessageUpwards("ButtonEvents", _td.hitItemName + "_up");
		}
	}
	
	void checkTouchInput()
	{
		if(blockInput) { return; };
		
		
		int ipCount = Utils.GetNumInputPoints();
		for (int i = 0; i < ipCount; ++i)
		{ 
			Utils.UtilTouch ut = Utils.GetTouch(i);
			if (Utils.GetInputPointDown (i))
			{
				TouchData _td = new TouchData();
				_td.id = ut.fingerId;
				_td.accDist = 0;
				_td.utilTouch = ut;
				
				// lastPos starts as the screen point; startNewTouch replaces it with the world
				// point on a hit.
				_td.lastPos = ut.GetPoint();
				touchList.Add(_td);
				startNewTouch(_td);
				
			}
		}
		
		// Indices are collected first and removed from the back, so each removal leaves the
		// remaining indices valid.
		List<int> remList = new List<int>();
		
		for(int i = 0; i < touchList.Count; i++)
		{
			if(touchList[i].utilTouch.GetUp())
			{
				endTouch(touchList[i]);
				remList.Add(i);
			}
		}
		
		for(int _i = remList.Count-1; _i >= 0; _i--)
		{
			touchList.RemoveAt(remList[_i]);
		}
	}
}
