// Stand-in for the iTween tweening library as the scripts use it (not iTween): MoveTo moves a
// GameObject's position over time with an ease, then sends the completion message and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutExpo
	}

	private Vector3 from;
	private Vector3 to;
	private float time;
	private float elapsed;
	private EaseType easeType;
	private string onComplete;
	private GameObject onCompleteTarget;

	// Keys are case-insensitive ("onComplete" == "oncomplete").
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.from = target.transform.position;
		tween.to = (Vector3)args["position"];
		tween.time = Convert.ToSingle(args["time"]);
		tween.easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.onComplete = args["oncomplete"] as string;
		tween.onCompleteTarget = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		if (t < 1f)
		{
			float f = easeType == EaseType.easeOutExpo ? 1f - Mathf.Pow(2f, -10f * t) : t;
			transform.position = Vector3.Lerp(from, to, f);
			return;
		}
		transform.position = to;
		if (onComplete != null)
			onCompleteTarget.SendMessage(onComplete);
		Destroy(this);
	}
}
