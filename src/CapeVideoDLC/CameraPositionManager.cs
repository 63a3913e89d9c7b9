/*
 * Moves Camera.main toward the world position of a named child of this object, either at once or
 * by a straight linear blend over a number of seconds, advanced by Update. The instance that woke
 * last is reachable through the static field.
 */
using UnityEngine;

namespace CapeVideoDLC
{
	// Moves the main camera to one of its child transforms ("start", "playmovie", "playzoom", ...).
	public class CameraPositionManager : MonoBehaviour
	{
		public static CameraPositionManager instance;

		private Vector3 fromPosition;
		private Vector3 toPosition;
		private float moveTime;
		private float moveDuration;
		private bool isMoving;

		void Awake()
		{
			instance = this;
		}

		public void MoveCameraToPosition(string name, float seconds)
		{
			fromPosition = Camera.main.transform.position;
			toPosition = transform.Find(name).position;
			moveTime = 0f;
			moveDuration = seconds;
			// A duration of zero or less jumps at once, so Update never divides by a zero
			// moveDuration.
			isMoving = seconds > 0f;

			if (!isMoving)
				Camera.main.transform.position = toPosition;
		}

		void Update()
		{
			if (!isMoving)
				return;

			moveTime += Time.deltaTime;
			// Lerp clamps its factor to 1, so the last frame lands exactly on the target: over 2
			// s, after 0.5 s the camera is a quarter of the way there.
			Camera.main.transform.position = Vector3.Lerp(fromPosition, toPosition, moveTime / moveDuration);
			if (moveTime >= moveDuration)
				isMoving = false;
		}
	}
}
