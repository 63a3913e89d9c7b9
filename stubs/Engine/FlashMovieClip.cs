// Stand-in for the Flash timeline player the scenes animate with (not the real library):
// a clip holds a timeline of numbered frames with labels and plays label sequences over time.
// The art is a blank placeholder of a given size; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

// Crane.cs and IceCream.cs say `using Graphesium;`. A namespace with no type in it does not reach
// another assembly, so it holds one unused marker type.
namespace Graphesium
{
	internal static class NamespaceMarker
	{
	}
}

public delegate void TubeEventHandler(TubeEvent ev);

public class TubeEvent
{
	public object currentTarget;

	public TubeEvent(object target)
	{
		currentTarget = target;
	}
}

public class FlashMovieClip : MonoBehaviour
{
	// Timeline (serialized, so Instantiate copies it).
	public int numFrames = 1;
	public string[] labels = new string[0];
	public int[] labelFrames = new int[0];
	public Vector2 size;

	public float framerate = 30f;
	public bool loop;
	public bool visible = true;
	public FlashMovieClip mcparent;

	public bool isPlaying { get; private set; }
	public float curFrame { get; private set; }
	public string curPlayingSequenceName { get; private set; }

	private int seqStart;
	private int seqEnd;
	private int passedFrame;
	private int playId;
	private List<KeyValuePair<string, bool>> queue = new List<KeyValuePair<string, bool>>();
	private List<Callback> callbacks = new List<Callback>();

	// A finish callback has the label; a frame callback has label null and the frame.
	private class Callback
	{
		public string label;
		public int frame;
		public TubeEventHandler handler;
	}

	// Host side: labelsAndFrames is pairs of (string label, int first frame).
	public void SetTimeline(int frames, Vector2 placeholderSize, params object[] labelsAndFrames)
	{
		numFrames = frames;
		size = placeholderSize;
		labels = new string[labelsAndFrames.Length / 2];
		labelFrames = new int[labels.Length];
		for (int i = 0; i < labels.Length; i++)
		{
			labels[i] = (string)labelsAndFrames[i * 2];
			labelFrames[i] = (int)labelsAndFrames[i * 2 + 1];
		}
	}

	public void play(string label)
	{
		play(label, false, false);
	}

	public void play(string label, bool loop)
	{
		play(label, loop, false);
	}

	// flag: accepted as the scripts pass it; it changes nothing here.
	public void play(string label, bool loop, bool flag)
	{
		if (label == string.Empty)
		{
			StartSequence(string.Empty, 0, numFrames - 1, loop);
			return;
		}
		int i = Array.IndexOf(labels, label);
		if (i < 0)
		{
			Debug.LogWarning(name + ": no label \"" + label + "\"");
			return;
		}
		StartSequence(label, labelFrames[i], SequenceEnd(labelFrames[i]), loop);
	}

	public void play(int frame)
	{
		StartSequence(string.Empty, frame, numFrames - 1, false);
	}

	public void gotoAndStop(int frame)
	{
		playId++;
		isPlaying = false;
		curFrame = frame;
	}

	public void gotoAndStop(string label)
	{
		playId++;
		isPlaying = false;
		curPlayingSequenceName = label;
		curFrame = labelFrames[Array.IndexOf(labels, label)];
	}

	public void stop()
	{
		playId++;
		isPlaying = false;
	}

	public void playQueued(string label)
	{
		playQueued(label, false, false);
	}

	public void playQueued(string label, bool loop, bool flag)
	{
		if (!isPlaying)
		{
			play(label, loop, flag);
			return;
		}
		queue.Add(new KeyValuePair<string, bool>(label, loop));
	}

	public void clearAnimQueue()
	{
		queue.Clear();
	}

	public void addAnimationFinishCallback(string label, TubeEventHandler handler)
	{
		callbacks.Add(new Callback { label = label, handler = handler });
	}

	public void addFrameCallback(int frame, TubeEventHandler handler)
	{
		callbacks.Add(new Callback { frame = frame, handler = handler });
	}

	// In front of its siblings: lower z than each of them (the camera looks along +z).
	public void putOnTop()
	{
		Transform parent = transform.parent;
		if (parent == null)
			return;
		float minZ = transform.localPosition.z;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform sibling = parent.GetChild(i);
			if (sibling != transform && sibling.localPosition.z <= minZ)
				minZ = sibling.localPosition.z - 1f;
		}
		Vector3 p = transform.localPosition;
		p.z = minZ;
		transform.localPosition = p;
	}

	public Bounds getBounds()
	{
		Vector3 scale = transform.lossyScale;
		return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
	}

	public void MeshNeedsUpdate()
	{
	}

	void Update()
	{
		if (!isPlaying)
			return;
		int id = playId;
		curFrame += framerate * Time.deltaTime;
		bool ended = curFrame >= seqEnd + 1;
		FireFrameCallbacks(ended ? seqEnd : (int)curFrame);
		if (!ended || id != playId)
			return;
		if (loop)
		{
			curFrame = seqStart + (curFrame - seqStart) % (seqEnd + 1 - seqStart);
			passedFrame = seqStart - 1;
			FireFrameCallbacks((int)curFrame);
			return;
		}
		curFrame = seqEnd;
		isPlaying = false;
		string finished = curPlayingSequenceName;
		Fire(c => c.label == finished);
		if (!isPlaying && queue.Count > 0)
		{
			KeyValuePair<string, bool> next = queue[0];
			queue.RemoveAt(0);
			play(next.Key, next.Value, false);
		}
	}

	// A label's sequence runs up to the frame before the next label, or to the end of the timeline.
	private int SequenceEnd(int start)
	{
		int end = numFrames - 1;
		foreach (int f in labelFrames)
		{
			if (f > start && f - 1 < end)
				end = f - 1;
		}
		return end;
	}

	private void StartSequence(string seqName, int start, int end, bool looping)
	{
		playId++;
		curPlayingSequenceName = seqName;
		seqStart = start;
		seqEnd = end;
		loop = looping;
		curFrame = start;
		passedFrame = start - 1;
		isPlaying = true;
	}

	// Fires (once) every frame callback for frames passed since the last check, up to and including upTo.
	private void FireFrameCallbacks(int upTo)
	{
		int after = passedFrame;
		passedFrame = upTo;
		Fire(c => c.label == null && c.frame > after && c.frame <= upTo);
	}

	// Removes the callbacks that are due, then calls them in the order they were added.
	private void Fire(Predicate<Callback> due)
	{
		List<Callback> fired = callbacks.FindAll(due);
		callbacks.RemoveAll(due);
		foreach (Callback c in fired)
			c.handler(new TubeEvent(this));
	}
}
