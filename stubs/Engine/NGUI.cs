// Stand-in for NGUI's widgets, event trigger and tweens as the unlock screen uses them (not NGUI):
// a widget has an alpha, a label a text, a trigger runs its onClick list when a touch taps its
// collider, and TweenAlpha / TweenScale animate a widget's alpha / a transform's localScale.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1f;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class EventDelegate
{
	public delegate void Callback();

	public Callback callback;

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate { callback = callback });
	}

	public void Execute()
	{
		callback();
	}
}

// A tap: a finger goes down on this collider and lifts over it (nearest hit of a ray through Camera.main).
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	private int pressedFinger = -1;

	void Update()
	{
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began && IsOver(touch.position))
				pressedFinger = touch.fingerId;
			else if (touch.phase == TouchPhase.Ended && touch.fingerId == pressedFinger)
			{
				pressedFinger = -1;
				if (IsOver(touch.position))
				{
					foreach (EventDelegate del in new List<EventDelegate>(onClick))
						del.Execute();
				}
			}
		}
	}

	private bool IsOver(Vector2 screenPoint)
	{
		RaycastHit hit;
		return Physics.Raycast(Camera.main.ScreenPointToRay(screenPoint), out hit) && hit.collider == collider;
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut
	}

	public Method method = Method.Linear;
	public float duration = 1f;

	private float elapsed;

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.elapsed = 0f;
		tween.enabled = true;
		return tween;
	}

	protected void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		float f = t;
		if (method == Method.EaseIn)
			f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - t));
		else if (method == Method.EaseOut)
			f = Mathf.Sin(0.5f * Mathf.PI * t);
		else if (method == Method.EaseInOut)
			f = t - Mathf.Sin(2f * Mathf.PI * t) / (2f * Mathf.PI);
		OnUpdate(f);
		if (t >= 1f)
			enabled = false;
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
	public float from;
	public float to;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = go.GetComponent<UIWidget>().alpha;
		tween.to = alpha;
		return tween;
	}

	protected override void OnUpdate(float factor)
	{
		GetComponent<UIWidget>().alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}

	protected override void OnUpdate(float factor)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}
