/*
 * Fetches a URL with WWW in a coroutine, checking each frame until it is done, then parses the
 * text as XML. A download error or unparsable text raises OnError; otherwise XDocument is set
 * before OnResourceLoaded fires, so handlers can read it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;
using System.Xml.Linq;

namespace net.cape.videodlc.common
{
	// Downloads an XML document and tells when it is there (OnResourceLoaded) or could not be had (OnError).
	public class XMLLoader : MonoBehaviour
	{
		public event EventHandler OnResourceLoaded;
		public event EventHandler OnError;

		/// <summary>
		/// Keeps its earlier value when a later load fails.
		/// </summary>
		public XDocument XDocument { get; private set; }

		public void LoadResource(string url)
		{
			StartCoroutine(Load(url));
		}

		private IEnumerator Load(string url)
		{
			WWW www = new WWW(url);
			while (!www.isDone)
				yield return null;

			XDocument doc = null;
			if (string.IsNullOrEmpty(www.error))
			{
				try
				{
					doc = XDocument.Parse(www.text);
				}
				catch (XmlException)
				{
				}
			}

			if (doc == null)
			{
				if (OnError != null)
					OnError(this, EventArgs.Empty);
				yield break;
			}

			XDocument = doc;
			if (OnResourceLoaded != null)
				OnResourceLoaded(this, EventArgs.Empty);
		}
	}
}
