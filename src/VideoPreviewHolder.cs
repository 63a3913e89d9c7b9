/*
 * Horizontal carousel that holds the video items and snaps one of them to the centre. A touch on
 * the holder or on any item starts a drag that moves it along x with the finger while a smoothed
 * speed is tracked. On release, HandleOnTouchUp chooses targetItem from predicted positions, and
 * Update eases that item to the x captured as centre at first use. Once a target exists, only it
 * stays touchable.
 */
using UnityEngine;
using System.Collections.Generic;
using CapeVideoDLC;

public class VideoPreviewHolder : Touchable 
{
	private List<VideoItem> items;
	private bool gotCenter = false;
	private bool isDragging = false;
	private bool isPlaying = false;
	
	private Vector3 planepos;
	private Vector3 curspeed;
	
	private Vector3 centerScreenpos = Vector3.zero;
	
	private float xMinPos = 764f;
	private float xMaxPos = 764f;
	
	public void AddVideoItem(VideoItem vi)
	{
		if (items == null) items = new List<VideoItem>();
		
		items.Add(vi);
		
		vi.OnTouchDown += HandleOnTouchDownItem;
		vi.OnTouchUp += HandleOnTouchUpItem;
		
		vi.OnPlay += HandleOnPlay;
		Reorganize();
	}
	
	void HandleOnPlay (Touchable t)
	{
		targetItem = t as VideoItem;
		// Jumps the holder at once so the playing item sits exactly at the centre, with no easing.
		speed = 0;
		
		float diff = centerScreenpos.x - targetItem.transform.position.x;
		
		var targetpos = transform.position;
		targetpos += Vector3.right * diff;
		
		transform.position = targetpos;
	}
	
	
	
	private void Reorganize()
	{
		if (gotCenter == false)
		{

			centerScreenpos = transform.position;
			gotCenter = true;

		}
		
		// The collider spans all items plus 800 units on each side; e.g. items at x 0 and 1720
		// give a width of 3320 centred at 860.
		float minx = items[0].transform.position.x;
		float maxx = items[0].transform.position.x;
		
		foreach (VideoItem vii in items)
		{
			if (vii.transform.position.x<minx) minx = vii.transform.position.x;
			else if (vii.transform.position.x>maxx) maxx = vii.transform.position.x;
			
			vii.isTouchable = (vii == targetItem || targetItem == null);
		}
		
		minx -= 800;
		maxx += 800;
		
		BoxCollider coll = GetComponent<BoxCollider>();
		coll.size = new Vector3(maxx-minx, coll.size.y, 0);
		coll.center = new Vector3((maxx-minx)/2f - 800, 0, 0);
	}
	
	void HandleOnTouchUpItem (Touchable t, bool hasbeendragging)
	{
		HandleOnTouchUp(t,hasbeendragging);
	}
	
	void HandleOnTouchDownItem (Touchable t)
	{
		HandleOnTouchDown(t);
	}
	
	
	public void HandleOnTouchUp (Touchable t, bool hasbeendragging)
	{
		isDragging = false;
		
		if (items == null) return;
		
		// Find new targetItem
		
		float smallestDiff = 999999;
		
		int cindex = items.IndexOf(targetItem);
		VideoItem vi = null;
		foreach (VideoItem v in items)
		{
			// Each item is judged where it would be after 0.2 s at the release speed, so a flick
			// favours items further along.
			float vdiff = (v.transform.position.x + speed*0.2f) - centerScreenpos.x;
			if (Mathf.Abs(vdiff) < smallestDiff)
			{
				smallestDiff = Mathf.Abs(vdiff);
				vi = v;
			}
		}
		
		// If the nearest is still the current target, a release faster than 500 units per second
		// steps one item: moving left picks the next item and moving right the previous one,
		// clamped at the ends.
		if (targetItem == vi)
		{
			if (speed < -500)
			{
				cindex = Mathf.Min(items.Count-1,cindex+1);
			}
			else if (speed > 500)
			{
				cindex = Mathf.Max(0, cindex-1);
			}
			vi = items[cindex];
		}
		
		
		if (targetItem!=null && targetItem != vi)
		{
			targetItem.CancelVideoPlayback();
		}
		
		targetItem = vi;
		
		Reorganize();
	}
	
	private Vector3 downOrigPos = new Vector3();
	
	
	private VideoItem targetItem;
	
	
	private float speed;
	
	
	private Touchable curTouchable;
	private float dragtime;
	private float lastpos;
	public void HandleOnTouchDown (Touchable t)
	{
		if (gotCenter == false)
		{
			centerScreenpos = transform.position;
			gotCenter = true;
			
		}
		
		// A second touch while dragging is ignored, so the drag keeps its first reference point.
		if (isDragging==true) return;

		
		speed = 0;
		downOrigPos = this.transform.position; 
		
		lastpos = this.transform.position.x;
		dragtime = Time.realtimeSinceStartup;
		curTouchable = t;
		
		planepos = t.curTouch.downPlanePos;   
		
		
		isDragging = true;
	}

	
	void Start()
	{
		OnTouchDown += HandleOnTouchDown;
		OnTouchUp += HandleOnTouchUp;
	}
	
	void Update()
	{

		
		if (isDragging == true)
		{
			Vector3 curp = curTouchable.GetTouchPositionOnTargetPlane();
			float xdiff = curp.x - planepos.x;
			// The holder follows the finger's x offset from touch down; speed is then smoothed
			// with the new sample weighted one sixth, e.g. 600 and a sample of 1200 give 700.
			transform.position = downOrigPos + new Vector3(xdiff, 0,0);
			
			//Store for determining speed
			speed = (speed * 5 + (this.transform.position.x - lastpos) / Time.deltaTime) * 0.166666666f;
			lastpos = this.transform.position.x;   
		}
		else
		{
			if (targetItem != null)
			{
				// Each frame moves diff times 400 times dt squared, about 0.11 of the remaining
				// gap per frame at 60 fps.
				float diff = centerScreenpos.x - targetItem.transform.position.x;
				speed = diff * Time.deltaTime * 400;
				
				var pos = transform.position;
				pos += Vector3.right * speed * Time.deltaTime;
				transform.position = pos;
			}
			else {
				
				if (gotCenter == false)
				{
					centerScreenpos = transform.position;
					gotCenter = true;
					
				}
				
				// With no target, a damped spring pulls the holder back toward its centre
				// position.
				float diffX = centerScreenpos.x - transform.position.x;
				speed += diffX * Time.deltaTime * 200;
				speed *= (1-Mathf.Clamp01(Time.deltaTime*10));
				
				
				Vector3 pos = transform.position;
				pos += Vector3.right*speed*Time.deltaTime;
				transform.position = pos;
			}
		}
	}
}
