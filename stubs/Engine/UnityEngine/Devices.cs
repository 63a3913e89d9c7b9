// Stand-in for Unity's engine (not the engine): plain stand-ins for the renderer, the sound device,
// the movie player, the Java bridge, saved settings and downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>No sound device here: it only keeps its state.</summary>
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void PlayDelayed(float delay) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Material
	{
		public int renderQueue;
		public Texture2D mainTexture;

		public Material()
		{
		}

		public Material(Material source)
		{
			renderQueue = source.renderQueue;
			mainTexture = source.mainTexture;
		}
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial = new Material();
	}

	public class Texture2D : Object
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
		}

		/// <summary>No decoder here: the image is only checked for bytes.</summary>
		public bool LoadImage(byte[] bytes)
		{
			return bytes != null && bytes.Length > 0;
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	/// <summary>No movie player here: the file it would play is printed.</summary>
	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Console.WriteLine("PlayFullScreenMovie: " + path);
		}
	}

	/// <summary>No Java side here: each call is printed.</summary>
	public class AndroidJavaClass
	{
		string className;

		public AndroidJavaClass(string className)
		{
			this.className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Console.WriteLine("AndroidJavaClass " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
	}

	/// <summary>Settings kept in memory; Save writes them to a file under persistentDataPath, read back at the next start.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
				}
				return values;
			}
		}

		internal static void Forget() { values = null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
		}
	}

	/// <summary>A download: http and https through HttpClient, plain paths and file:// from disk. It runs while frames go on.</summary>
	public class WWW : YieldInstruction
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

		Task task;
		bool finished;
		long received;
		long length;
		byte[] data;

		public string error { get; private set; }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>As on a device, never in the frame the download starts.</summary>
		public bool isDone { get { return finished; } }
		public float progress { get { return isDone ? 1 : (length > 0 ? (float)received / length : 0); } }

		public WWW(string url)
		{
			task = url.StartsWith("http://") || url.StartsWith("https://") ? Download(url) : Task.Run(() => ReadFile(url));
			EngineHost.downloads.Add(this);
		}

		void ReadFile(string url)
		{
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
		}

		async Task Download(string url)
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
				{
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
						return;
					}
					length = response.Content.Headers.ContentLength ?? 0;
					MemoryStream memory = new MemoryStream();
					using (Stream stream = await response.Content.ReadAsStreamAsync())
					{
						byte[] buffer = new byte[65536];
						int n;
						while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
						{
							memory.Write(buffer, 0, n);
							received += n;
						}
					}
					data = memory.ToArray();
				}
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
		}

		/// <summary>The host waits at most one frame's time for the download in each frame.</summary>
		internal void Wait()
		{
			finished = task.Wait(TimeSpan.FromSeconds(EngineHost.FrameTime));
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			texture.LoadImage(bytes);
		}
	}
}
