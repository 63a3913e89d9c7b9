using System.Xml.Linq;

namespace net.cape.videodlc.model
{
	// Reads a video's info:
	// <video id="..."><preview>URL</preview><format type="Mp4" quality="High">URL</format></video>
	public class VideoItemParser
	{
		private XElement video;

		public VideoItemParser(XElement video)
		{
			this.video = video;
		}

		// The preview picture's url, null if the info has none.
		public string ImagePreviewUrl
		{
			get
			{
				XElement preview = video.Element("preview");
				return preview == null ? null : preview.Value;
			}
		}

		// The url of the video in that format and quality, null if the info has none.
		public string GetVideoFormatUrl(string format, string quality)
		{
			foreach (XElement f in video.Elements("format"))
			{
				if ((string)f.Attribute("type") == format && (string)f.Attribute("quality") == quality)
					return f.Value;
			}
			return null;
		}
	}
}
