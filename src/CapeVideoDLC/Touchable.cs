using UnityEngine;
using System.Collections.Generic;

namespace CapeVideoDLC
{
	public delegate void TouchableEventHandler(Touchable t);
	public delegate void TouchableUpEventHandler(Touchable t, bool hasbeendragging);

	// Something with a collider that can be touched: a touch that goes down on it is followed until it lifts.
	public class Touchable : MonoBehaviour
	{
		// A touch followed from the moment it went down.
		public class TouchInfo
		{
			public Vector2 downScreenPos;
			public Vector2 screenPos;
			public Vector3 downPlanePos;
			public bool hasBeenDragging;
		}

		private const float dragDistance = 10f;

		private static int lastRoutedFrame = -1;
		private static Touchable lastRouter;
		private static Dictionary<int, Touchable> followed = new Dictionary<int, Touchable>();

		public event TouchableEventHandler OnTouchDown;
		public event TouchableUpEventHandler OnTouchUp;

		public bool isTouchable = true;
		public TouchInfo curTouch;

		protected virtual void Start()
		{
		}

		// Where the followed touch is now, on the plane the touchable was on when it went down.
		public Vector3 GetTouchPositionOnTargetPlane()
		{
			return PointOnPlane(curTouch.screenPos, curTouch.downPlanePos);
		}

		// The first touchable to get LateUpdate in a frame routes all the touches of that frame
		// (a router that is gone, e.g. with its scene, does not count: the frame count may have started again).
		protected void LateUpdate()
		{
			if (lastRoutedFrame == Time.frameCount && lastRouter != null)
				return;
			lastRoutedFrame = Time.frameCount;
			lastRouter = this;

			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
				{
					followed.Remove(touch.fingerId);
					Touchable t = FindTouchableAt(touch.position);
					if (t != null && !followed.ContainsValue(t))
						t.TouchDown(touch);
					continue;
				}

				Touchable owner;
				if (!followed.TryGetValue(touch.fingerId, out owner))
					continue;
				if (owner == null)
				{
					followed.Remove(touch.fingerId);
					continue;
				}

				owner.curTouch.screenPos = touch.position;
				if ((touch.position - owner.curTouch.downScreenPos).magnitude > dragDistance)
					owner.curTouch.hasBeenDragging = true;

				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					followed.Remove(touch.fingerId);
					if (owner.OnTouchUp != null)
						owner.OnTouchUp(owner, owner.curTouch.hasBeenDragging);
				}
			}
		}

		private void TouchDown(Touch touch)
		{
			curTouch = new TouchInfo();
			curTouch.downScreenPos = touch.position;
			curTouch.screenPos = touch.position;
			curTouch.downPlanePos = PointOnPlane(touch.position, transform.position);
			followed[touch.fingerId] = this;

			if (OnTouchDown != null)
				OnTouchDown(this);
		}

		// The nearest touchable whose collider is under the screen point.
		private static Touchable FindTouchableAt(Vector2 screenPos)
		{
			Ray ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
			Touchable nearest = null;
			float nearestDistance = float.MaxValue;

			foreach (RaycastHit hit in Physics.RaycastAll(ray))
			{
				Touchable t = hit.collider.GetComponent<Touchable>();
				if (t != null && t.isTouchable && t.enabled && t.gameObject.activeInHierarchy && hit.distance < nearestDistance)
				{
					nearest = t;
					nearestDistance = hit.distance;
				}
			}
			return nearest;
		}

		// Where the camera ray through the screen point meets the plane facing the camera through planePoint.
		private static Vector3 PointOnPlane(Vector2 screenPos, Vector3 planePoint)
		{
			Ray ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
			Plane plane = new Plane(Vector3.forward, planePoint);
			float enter;
			plane.Raycast(ray, out enter);
			return ray.GetPoint(enter);
		}
	}
}
