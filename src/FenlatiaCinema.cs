/*
 * Builds a horizontally scrolling cinema of downloadable videos. On wake it starts the camera
 * intro and LoaderSequence. LoaderSequence fetches promotion lists as JSON, then fetches each
 * video's XML info one at a time through the XMLLoader component, whose two event handlers clear
 * the shared loading flags that the coroutine polls. Every video that parses becomes a clone of
 * the VideoItem template, registered with VideoPreviewHolder and laid out by OrganizeVideoItems.
 * If nothing can be fetched, LoaderSequenceOffline rebuilds the list from the file names stored in
 * PlayerPrefs, and each finished download rewrites that stored list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using CapeVideoDLC;
using System.Xml.Linq;
using net.cape.videodlc.common;
using net.cape.videodlc.model;
using System.IO;
using net.cape.crosspromotion.model;

public class FenlatiaCinema : MonoBehaviour {


	public const float VIDEODLC_VERSION = 1.01f;
	public const bool DEBUGLOG = false;

	[SerializeField] public CameraPositionManager camPosMan;

	[SerializeField] public FlashMovieClip cinemabg;
	[SerializeField] public FlashMovieClip screenBG;
	[SerializeField] public FlashMovieClip darkener;
	[SerializeField] public FlashMovieClip loadingItem;

	[SerializeField] public VideoItem videoItem;
	[SerializeField] public VideoPreviewHolder videoPreviewHolder;
	
	string videoDir;
	string videoFile;
	private int dbgskip;
	private Color bgColor = Color.black;
	private FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.CancelOnInput;
	private FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFill;

	private XMLLoader configLoader;
	/// <summary>
	/// Set before each info request and cleared by either loader handler; LoaderSequence waits on
	/// it, so only one request is in flight at a time.
	/// </summary>
	private bool isLoadingVideoInfo = false;
	/// <summary>
	/// Set by HandleOnError, or by LoaderSequence when parsed info has no preview url; it ends the
	/// retry loop for that video and keeps the video out of the catalog.
	/// </summary>
	private bool isLoadingVideoInfoError = false;


	// ----------------------------------------------------------------------------------------------------------
	// LoadVideoScenery()
	// ----------------------------------------------------------------------------------------------------------

	// Load
	private void LoadVideoScenery()
	{
		// The handlers must be attached before LoaderSequence calls LoadResource, since they are
		// its only way to learn that a request finished.
		configLoader = GetComponent<XMLLoader>();
		configLoader.OnResourceLoaded += HandleOnResourceLoaded;
		configLoader.OnError += HandleOnError;

		bool useonline = true;

		if (useonline)
			StartCoroutine(LoaderSequence());
		else
			StartCoroutine(LoaderSequenceOffline());
	}

	void HandleOnError(object sender, System.EventArgs e)
	{
		Debug.LogError ("VBIDEODLC err: " + ((e!=null) ? e.ToString () : "null"));
		isLoadingVideoInfoError = true;
		isLoadingVideoInfo = false;
	}

	void HandleOnResourceLoaded(object sender, System.EventArgs e)
	{
		// Clearing the flag releases the polling loop in LoaderSequence, which then reads
		// configLoader.XDocument itself.
		ParseVideoItemConfig(configLoader.XDocument);
		isLoadingVideoInfo = false;
	}
	private void ParseVideoItemConfig(XDocument config)
	{
	}


	// Load video list from the content service
	private IEnumerator LoaderSequence()
	{
		loadingItem.gameObject.SetActive(true);

		string listurl = string.Empty;
		string vidInfoUrl = string.Empty;
		// Without a cross-promotion controller the built-in endpoints are used. Otherwise both
		// come from its config, and the video info endpoint is switched from .json to .xml because
		// the info is read with XMLLoader.
		if (CrossPromotionController.Instance==null)
		{
			listurl = "https://wwwsecure.contentservice.example/services/contentpromotionapi";
			vidInfoUrl = "https://wwwsecure.contentservice.example/mediaplayer/api/video.xml/";
		}
		else
		{
			ConfigParser theConf = CrossPromotionController.Instance.GetConfigParser ();
			EndPoints eps = theConf.GetEndPoints();
			listurl = eps.GetElementValue("contentpromotion");
			vidInfoUrl = eps.GetElementValue("videourls");
			vidInfoUrl = vidInfoUrl.Replace(".json",".xml");
		}
		
		listurl += "/api/v1/contentpromotion/Video/com.example.trainsapp/AndroidTablet/6.0.0/?languageVersion=en-us";


		WWW wwwload = new WWW(listurl);
		while (!wwwload.isDone)
			yield return null;
		
		// A transport error, or a reply without PromotionLists, abandons the online path and shows
		// the stored downloads instead.
		if (wwwload.error!=null)
		{
			Debug.Log("configuration load error " + wwwload.error);
			StartCoroutine(LoaderSequenceOffline());
			yield break;
		}
		
		var des = Json.Deserialize(wwwload.text) as Dictionary<string, object>;
		if (des == null || !des.ContainsKey("PromotionLists"))
		{
			StartCoroutine(LoaderSequenceOffline());
			yield break;
		}
		var deslist = (List<object>)des["PromotionLists"];
		
		List<VideoInfoItem> allvideos = new List<VideoInfoItem>();
		
		// Each promotion list is a category: its Uri is fetched and every Id under Content becomes
		// a VideoInfoItem carrying the category's HeaderText. A list whose reply has no Content is
		// skipped, so one bad list does not stop the others.
		foreach (Dictionary<string, object> vidCat in deslist)
		{
			string videoListUrl = (string)vidCat["Uri"];
			
			wwwload = new WWW(videoListUrl);
			while (!wwwload.isDone)
				yield return null;
			
			var vidlistdata = Json.Deserialize(wwwload.text) as Dictionary<string, object>;
			if (vidlistdata == null || !vidlistdata.ContainsKey("Content"))
				continue;
			var vlist = (List<object>)vidlistdata["Content"];
			
			foreach (Dictionary<string, object> ob in vlist)
			{
				VideoInfoItem vii = new VideoInfoItem();
				vii.headerTxt = (string)vidCat["HeaderText"];
				vii.guid = (string)ob["Id"];
				// The info url is the base plus a slash plus the Id; e.g. base B and Id 42 give
				// B/42.
				vii.dataUrl = vidInfoUrl + "/" + vii.guid;

				allvideos.Add(vii);
			}
		}
		
		yield return null;
		bool allfailed = true;
		
		foreach (VideoInfoItem vi in allvideos)
		{
			bool retry = true;

			// One video's XML is requested again from scratch whenever 40 seconds of frame time
			// pass without a handler firing; an error from the loader gives up on this video
			// instead.
			while(retry)
			{
				retry = false;
				isLoadingVideoInfoError = false;
				isLoadingVideoInfo = true;

				configLoader.LoadResource(vi.dataUrl);

				float tim = 0;
				while (isLoadingVideoInfo == true)
				{
					yield return null;

					tim += Time.deltaTime;
					if (tim > 40)
					{
						retry = true;
						break;
					}
				}
				if (isLoadingVideoInfoError == true){
					break;
				}

				if (!retry)
				{
					// Reached only when a handler cleared the flag without error, so XDocument
					// holds this video's reply.
					vi.data = new VideoItemParser(configLoader.XDocument.Root);
					
					if (vi.data.ImagePreviewUrl == null)
					{
						isLoadingVideoInfoError = true;
						Debug.LogWarning("Resourceloader returned garbage from: " + vi.dataUrl);
					}
				}	
			}	
				
			if (isLoadingVideoInfoError==false)
			{
				// Frame 0 here contrasts with frame 1, which the offline path shows when it finds
				// no video.
				screenBG.gotoAndStop(0);
				AddMovieToCatalog(vi, vi.data.GetVideoFormatUrl("Mp4","High"), vi.data.ImagePreviewUrl);
				// Layout is redone after each addition, so items appear one by one while the rest
				// still load.
				OrganizeVideoItems();
				allfailed = false;
			}
			else
				Debug.Log("Could not load url " + vi.dataUrl);
		}
		
		
		// Taken only when every info request failed; the stored list is shown instead, and local
		// files are left untouched.
		if (allfailed){ //error, no connection at all
			StartCoroutine(LoaderSequenceOffline());
			yield break;
		}
		
		loadingItem.gameObject.SetActive(false);
		
		// This runs before any new download rewrites PlayerPrefs, so the stored slots still
		// describe the previous session's items and can be compared with the new catalog.
		RemoveUnwantedLocalFiles();
	}
	
	/// <summary>
	/// Clones the hidden template item, fills it from one parsed video, and wires its play and
	/// download events here; VideoPreviewHolder wires its touch events. Local file names are the
	/// text after the last slash of each url, e.g. .../media/clip.mp4 gives clip.mp4; a url without
	/// a slash is used whole.
	/// </summary>
	private void AddMovieToCatalog(VideoInfoItem vii, string urlVideo, string urlPreview)
	{

		GameObject itemObject = (GameObject)Instantiate(videoItem.gameObject);

		VideoItem item = itemObject.GetComponent<VideoItem>();

		item.gameObject.SetActive(true);
		item.transform.localPosition = Vector3.zero;
		
		item.videoInfo = vii;
		item.videoUrl = urlVideo;
		item.lclFilename = urlVideo.Substring(urlVideo.LastIndexOf("/")+1);
		item.pictureUrl = urlPreview;
		item.lclPreviewFilename = urlPreview.Substring(urlPreview.LastIndexOf("/")+1);
		item.transform.parent = videoItem.transform.parent;
      
		videoPreviewHolder.AddVideoItem(item);

		item.OnPlay += HandleOnPlay;
		item.OnPlayEnd += HandleOnPlayEnd;
		item.OnVideoDownloaded += HandleOnVideoDownloaded;

		videos.Add (item);
	}
	
	// Load video list from previously downloaded files
	private IEnumerator LoaderSequenceOffline()
	{
		// Reads the slots written by RefreshOfflineVideoList; items marked not downloaded, or
		// whose file is missing from the videos folder, are skipped, so only files on disk are
		// shown.
		int numOffline = PlayerPrefs.GetInt("VideoDLCnumVideos", 0);
		int numPresented = 0;
		
		for (int i=0;i<numOffline;i++)
		{
			string lclFile = PlayerPrefs.GetString("VideoDLC"+i+"Video", string.Empty);
			string lclPreview = PlayerPrefs.GetString("VideoDLC"+i+"Preview", string.Empty);
			string lclHeader = PlayerPrefs.GetString("VideoDLC"+i+"HeaderTxt", string.Empty);
			bool isDownloaded = PlayerPrefs.GetInt("VideoDLC"+i+"IsDownloaded", 0) == 1;
			
			// skip non-downloaded items
			if (isDownloaded==false) continue;
			
			string fullpath = string.Empty;
			fullpath = Application.persistentDataPath+"/videos";
			if (!Directory.Exists(fullpath)) continue;
			fullpath +=  "/" + lclFile;
			
			// skip on missing file
			if (!File.Exists(fullpath)) continue;
			
			//looks like a properly downloaded movie.
			numPresented++;

			GameObject itemObject = (GameObject)Instantiate(videoItem.gameObject);


            VideoItem item = itemObject.GetComponent<VideoItem>();

            item.gameObject.SetActive(true);
			item.transform.localPosition = Vector3.zero;
			
			// Offline items have no info and no urls; HandleOnPlay skips analytics for them, and
			// VideoItem finds the movie by lclFilename.
			item.videoInfo = null;
            item.videoUrl = string.Empty;
			item.lclFilename = lclFile;
            item.pictureUrl = string.Empty;
			item.lclPreviewFilename = lclPreview;
            item.transform.parent = videoItem.transform.parent;
            
			videoPreviewHolder.AddVideoItem(item);
			item.OnPlay += HandleOnPlay;
			item.OnPlayEnd += HandleOnPlayEnd;
			item.OnVideoDownloaded += HandleOnVideoDownloaded;
			
			videos.Add (item);
			
			// Yields one frame per item, so many stored videos are not all built in a single
			// frame.
			yield return null;
		}
		
		
		OrganizeVideoItems();
		
		Debug.Log("Num videos found: " + numPresented);
		
		// Frame 1 of the screen background is shown only when no stored video is playable.
		if (numPresented == 0){
			screenBG.gotoAndStop(1);
		}
			
		
		loadingItem.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Rewrites slots 0 to count-1 from the current catalog in list order, recording for each
	/// whether its file exists now, then stores the count. Slots past the new count remain, but
	/// readers stop at the count and never reach them.
	/// </summary>
	private void RefreshOfflineVideoList()
	{
		int numOffline = PlayerPrefs.GetInt("VideoDLCnumVideos", 0);
		int cnt=0;
		
		foreach (VideoItem vi in videos)
		{
			PlayerPrefs.SetString("VideoDLC"+cnt+"Video", vi.lclFilename);
			PlayerPrefs.SetString("VideoDLC"+cnt+"Preview", vi.lclPreviewFilename);
			PlayerPrefs.SetString("VideoDLC"+cnt+"HeaderTxt", vi.videoInfo.headerTxt);
			PlayerPrefs.SetInt("VideoDLC"+cnt+"IsDownloaded", vi.IsVideoIsDownloaded()?1:0);
			cnt++;
		}
		PlayerPrefs.SetInt("VideoDLCnumVideos", cnt);
	}
	
	/// <summary>
	/// For each stored slot, deletes its video and preview files when no current item uses the same
	/// preview file name. Matching is on the preview name only.
	/// </summary>
	private void RemoveUnwantedLocalFiles()
	{
		string dir = Application.persistentDataPath+"/videos";
		
		if (!Directory.Exists(dir)) return;
		
		int numOffline = PlayerPrefs.GetInt("VideoDLCnumVideos", 0);
		
		
		for (int i=0;i<numOffline;i++)
		{
			string lclFile = PlayerPrefs.GetString("VideoDLC"+i+"Video", string.Empty);
			string lclPreview = PlayerPrefs.GetString("VideoDLC"+i+"Preview", string.Empty);
			string lclHeader = PlayerPrefs.GetString("VideoDLC"+i+"HeaderTxt", string.Empty);
			bool isDownloaded = PlayerPrefs.GetInt("VideoDLC"+i+"IsDownloaded", 0) == 1;
			
			bool isStillInUse = false;
			foreach (VideoItem vi in videos)
			{
				if (vi.lclPreviewFilename == lclPreview)
				{
					//File is still used
					isStillInUse = true;
					break;
				}
			}
			
			if (!isStillInUse)
			{
				string fullpath = dir+"/"+lclFile;
				if (File.Exists(fullpath))
					File.Delete(fullpath);

				fullpath = dir+"/"+lclPreview;
				if (File.Exists(fullpath))
					File.Delete(fullpath);
			}
			
			
			
		}
	
	}
	
	// video item call backs

	private void HandleOnVideoDownloaded (Touchable t) 
	{
		// Persists the list as soon as a file lands, so the offline path can find it on a later
		// run.
		RefreshOfflineVideoList();
	}
	
	private void HandleOnPlayEnd(Touchable t) 
	{
		// Fades back at half the frame rate used for going dark.
		darkener.framerate = 15f;
		darkener.play("golight", false, false);
	}

	private void HandleOnPlay(Touchable t)
	{
		darkener.framerate = 30f;
		darkener.play("godark", false, false);

		if ((t as VideoItem).videoInfo != null)
			CapeAnalytics.LogEvent("VideoDLC play " + (t as VideoItem).videoInfo.headerTxt);
	}

	// ----------------------------------------------------------------------------------------------------------
	// OrganizeVideoItems()
	// ----------------------------------------------------------------------------------------------------------
	
	List<VideoItem> videos;
	
	/// <summary>
	/// Places items 860 units apart along x in list order and puts the loading indicator 400 units
	/// left of the next free slot; e.g. with three items at 0, 860 and 1720 it sits at 2180.
	/// </summary>
	private void OrganizeVideoItems()
	{
		Vector3 pos = Vector3.zero;
		float spacing = 860;

		foreach (VideoItem vii in videos)
		{
			vii.transform.localPosition = pos;
			pos.x += spacing;
		}
		
		loadingItem.transform.localPosition = pos + Vector3.right * -400;
		videoItem.gameObject.SetActive(false);
	}
	
	
	private void Awake() 
	{
		// The list must exist before LoadVideoScenery, because both loader paths add to it.
		videos = new List<VideoItem>();
		videoItem.gameObject.SetActive(false);

		videoDir = Application.persistentDataPath + "/videos/";

		if (!Directory.Exists(videoDir)) {
			Directory.CreateDirectory(Application.persistentDataPath + "/videos/");
		}

		StartCoroutine(IntroSeq());
		LoadVideoScenery();
		CapeAnalytics.LogEvent("VideoDLC activated");
	}
	
	// ----------------------------------------------------------------------------------------------------------
	// IntroSeq()
	// ----------------------------------------------------------------------------------------------------------
	
	// Play intro and set camera at start position
	private IEnumerator IntroSeq()
	{
		// Two frames pass before the camera is snapped to start with zero duration and then sent
		// to playmovie over four seconds.
		yield return null;
		yield return null;

		camPosMan.MoveCameraToPosition("start", 0.0f);
		camPosMan.MoveCameraToPosition("playmovie", 4.0f);
		
		yield return new WaitForSeconds(1.0f);
		
		// The background animation starts one second into that camera move.
		cinemabg.play(string.Empty, false, false);
	}
	
	// ----------------------------------------------------------------------------------------------------------
	// Reset()
	// ----------------------------------------------------------------------------------------------------------
	
	public void Reset()
	{
	}
	
	// ----------------------------------------------------------------------------------------------------------
	// VideoInfoItem
	// ----------------------------------------------------------------------------------------------------------
	public class VideoInfoItem
	{
		public string headerTxt;			// Header text of the video category
		public string guid;					// Video id
		public string dataUrl;				// Url to the video info xml
		public VideoItemParser data;		// Parsed video info providing video and preview urls
	}
	
	
}
