// Stand-in for the content service (not the real one): serves a promotion list, video lists, video info XML
// and the video and preview files from a folder on 127.0.0.1. Each subfolder of the folder is a category
// holding NAME.mp4 and NAME.png; the folder is read again on every request.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

namespace ContentService
{
	public class ContentServer
	{
		public const string PromotionListPath = "/services/contentpromotionapi/api/v1/contentpromotion/Video/com.example.trainsapp/AndroidTablet/6.0.0/";

		private HttpListener listener;
		private string folder;
		private string baseUrl;

		public void Start(int port, string folder)
		{
			this.folder = Path.GetFullPath(folder);
			baseUrl = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(baseUrl + "/");
			listener.Start();

			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;	// stopped
				}

				try
				{
					Answer(context);
				}
				catch (HttpListenerException)
				{
					// the client went away
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string path = context.Request.RawUrl;
			int query = path.IndexOf('?');
			if (query >= 0)
				path = path.Substring(0, query);
			// the game asks for the video info with a double slash
			string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
			string[] video;

			if (path == PromotionListPath)
			{
				var lists = Categories().Select(c => new { Uri = baseUrl + "/services/contentpromotionapi/api/v1/list/" + Uri.EscapeDataString(c), HeaderText = c });
				Send(context, "application/json", JsonSerializer.Serialize(new { PromotionLists = lists }));
			}
			else if (parts.Length == 6 && path.StartsWith("/services/contentpromotionapi/api/v1/list/") && Categories().Contains(parts[5]))
			{
				var content = Videos(parts[5]).Select(v => new { Id = VideoId(parts[5], v) });
				Send(context, "application/json", JsonSerializer.Serialize(new { Content = content }));
			}
			else if (parts.Length == 4 && parts[0] == "mediaplayer" && parts[1] == "api" && parts[2] == "video.xml" && (video = FindVideo(parts[3])) != null)
			{
				string url = baseUrl + "/files/" + Uri.EscapeDataString(video[0]) + "/" + Uri.EscapeDataString(video[1]);
				XElement info = new XElement("video", new XAttribute("id", parts[3]),
					new XElement("preview", url + ".png"),
					new XElement("format", new XAttribute("type", "Mp4"), new XAttribute("quality", "High"), url + ".mp4"));
				Send(context, "application/xml", info.ToString());
			}
			else if (parts.Length == 3 && parts[0] == "files" && Categories().Contains(parts[1])
				&& Directory.GetFiles(Path.Combine(folder, parts[1])).Select(Path.GetFileName).Contains(parts[2]))
			{
				string type = parts[2].EndsWith(".png") ? "image/png" : "video/mp4";
				Send(context, type, File.ReadAllBytes(Path.Combine(folder, parts[1], parts[2])));
			}
			else
			{
				context.Response.StatusCode = 404;
				context.Response.Close();
			}
		}

		private string[] Categories()
		{
			return Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(c => c, StringComparer.Ordinal).ToArray();
		}

		// The names of the videos of a category: its NAME.mp4 files.
		private string[] Videos(string category)
		{
			return Directory.GetFiles(Path.Combine(folder, category), "*.mp4").Select(Path.GetFileNameWithoutExtension).OrderBy(v => v, StringComparer.Ordinal).ToArray();
		}

		// A video's id: "category/name" in hex, so it is safe in any url.
		private static string VideoId(string category, string name)
		{
			return Convert.ToHexString(Encoding.UTF8.GetBytes(category + "/" + name)).ToLowerInvariant();
		}

		// { category, name } of the video with that id, null if there is none.
		private string[] FindVideo(string id)
		{
			foreach (string c in Categories())
			{
				foreach (string v in Videos(c))
				{
					if (VideoId(c, v) == id)
						return new string[] { c, v };
				}
			}
			return null;
		}

		private static void Send(HttpListenerContext context, string type, string text)
		{
			Send(context, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
		}

		private static void Send(HttpListenerContext context, string type, byte[] body)
		{
			context.Response.ContentType = type;
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	// Runs the server until killed.
	// Usage: dotnet run --project stubs/ContentService -- PORT FOLDER
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = int.Parse(args[0]);
			ContentServer server = new ContentServer();
			server.Start(port, args[1]);
			Console.WriteLine("Content service stand-in listening on http://127.0.0.1:" + port + "/ serving " + args[1]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
