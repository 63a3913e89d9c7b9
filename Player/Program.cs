// The Player: the host that stands in for the engine's own start. It registers the scenes, loads the
// first one, runs the frames and turns typed commands into touches (see README.md for the commands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class Player
{
	class Finger
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

	public static int Main(string[] args)
	{
		string scene = "Bootstrap";
		string config = Path.Combine(AppContext.BaseDirectory, "crosspromotion.xml");
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "boatgame");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--scene") scene = args[i + 1];
			else if (args[i] == "--config") config = Path.GetFullPath(args[i + 1]);
			else if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
		}
		Player player = Start(scene, config, data);
		string line;
		while ((line = Console.ReadLine()) != null && player.Execute(line))
		{
		}
		PlayerPrefs.Save();
		return 0;
	}

	/// <summary>A fresh engine with every scene registered, the first scene loaded and its first frame run.</summary>
	public static Player Start(string scene, string config, string data)
	{
		EngineHost.Reset();
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Application.platform = RuntimePlatform.Android;
		Scenes.Register(config);
		EngineHost.SceneLoaded += name => Console.WriteLine("loaded " + name);
		EngineHost.LoadScene(scene);
		Player player = new Player();
		player.Frame();
		return player;
	}

	/// <summary>Runs one typed command; false once the program should end.</summary>
	public bool Execute(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0])
		{
		case "wait":
			for (int i = (int)Math.Round(Num(w[1]) * 30); i > 0; i--) Frame();
			break;
		case "tap":
			Touch(0, w, 1, TouchPhase.Began);
			Touch(0, w, 1, TouchPhase.Ended);
			break;
		case "down":
		case "move":
			Touch(FingerArg(w, 1 + PointWords(w, 1)), w, 1, w[0] == "down" ? TouchPhase.Began : TouchPhase.Moved);
			break;
		case "up":
			int f = FingerArg(w, 1);
			if (fingers.ContainsKey(f)) fingers[f].phase = TouchPhase.Ended;
			Frame();
			break;
		case "key":
			Frame(KeyCode.Escape);
			break;
		case "pause":
			EngineHost.Pause(true);
			break;
		case "resume":
			EngineHost.Pause(false);
			break;
		case "look":
			Look();
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine("unknown command: " + line);
			break;
		}
		return true;
	}

	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>How many words a point takes at w[i]: two numbers or one name.</summary>
	static int PointWords(string[] w, int i)
	{
		float x;
		return i < w.Length && float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out x) ? 2 : 1;
	}

	static int FingerArg(string[] w, int i)
	{
		return i < w.Length ? int.Parse(w[i]) : 0;
	}

	void Touch(int finger, string[] w, int i, TouchPhase phase)
	{
		Vector2 position = phase == TouchPhase.Ended ? fingers[finger].position : Point(w, i);
		fingers[finger] = new Finger { position = position, phase = phase };
		Frame();
	}

	/// <summary>A screen point: "X Y", or the name of an active object, at its collider's centre, else its position.</summary>
	static Vector2 Point(string[] w, int i)
	{
		if (PointWords(w, i) == 2) return new Vector2(Num(w[i]), Num(w[i + 1]));
		GameObject go = GameObject.Find(w[i]);
		if (go == null) throw new ArgumentException("no active object named " + w[i]);
		return ScreenPoint(go);
	}

	static Vector2 ScreenPoint(GameObject go)
	{
		Vector3 p = go.collider != null ? go.collider.bounds.center : go.transform.position;
		return CameraOf(p).WorldToScreenPoint(p);
	}

	/// <summary>The camera that shows a world point: the first active one whose view holds it, else the main one.</summary>
	static Camera CameraOf(Vector3 p)
	{
		foreach (GameObject go in EngineHost.AllObjects.Where(g => g.activeInHierarchy))
		{
			Camera cam = go.GetComponent<Camera>();
			if (cam == null || !cam.enabled) continue;
			Vector3 s = cam.WorldToScreenPoint(p);
			if (s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height) return cam;
		}
		return Camera.main;
	}

	/// <summary>One frame with the fingers held; lifted fingers are dropped after it.</summary>
	void Frame(params KeyCode[] keys)
	{
		Touch[] touches = fingers.Select(p => new Touch { fingerId = p.Key, position = p.Value.position, phase = p.Value.phase }).ToArray();
		EngineHost.Step(touches, keys);
		foreach (int f in fingers.Keys.ToList())
		{
			if (fingers[f].phase == TouchPhase.Ended) fingers.Remove(f);
			else fingers[f].phase = TouchPhase.Stationary;
		}
	}

	static void Look()
	{
		Console.WriteLine("scenes: " + string.Join(", ", EngineHost.LoadedScenes));
		foreach (GameObject go in EngineHost.AllObjects.Where(g => g.activeInHierarchy))
		{
			FlashMovieClip mc = go.GetComponent<FlashMovieClip>();
			UILabel label = go.GetComponent<UILabel>();
			TextMesh textMesh = go.GetComponent<TextMesh>();
			if (go.collider == null && mc == null && label == null && textMesh == null) continue;
			Vector2 p = ScreenPoint(go);
			string line = "  " + go.name + " " + Math.Round(p.x) + " " + Math.Round(p.y);
			if (mc != null) line += " clip=" + mc.curPlayingSequenceName + ":" + (int)mc.curFrame + (mc.isPlaying ? " playing" : "");
			if (label != null) line += " text=" + label.text;
			if (textMesh != null) line += " text=" + textMesh.text;
			MeshRenderer renderer = go.GetComponent<MeshRenderer>();
			if (renderer != null && !renderer.enabled) line += " hidden";
			Console.WriteLine(line);
		}
	}
}
