/*
 * Represents one tappable video in the carousel and drives its preview, download and playback
 * through eVideoItemState. Start clones the preview material and loads the preview from the
 * persistent videos folder or from pictureUrl, caching it there. A tap in eUnknown plays the local
 * file or downloads it first, a tap in eReadyToPlay plays directly, and taps in other states are
 * ignored. Playback raises OnPlay and OnPlayEnd around the full-screen movie, and a finished
 * download raises OnVideoDownloaded before playing.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using MiniJSON;
using CapeVideoDLC;
using net.cape.videodlc.common;
using net.cape.videodlc.model;
using System.IO;


public class VideoItem : Touchable
{
	
	public eVideoItemState state = eVideoItemState.eUnknown;
	
	public FenlatiaCinema.VideoInfoItem videoInfo;
	
	public string videoUrl;
	public string lclFilename;
	public string lclPreviewFilename;
	public string pictureUrl;
	public enum eVideoItemState
	{
		eUnknown = 0,
		eReadyToLoad = 1,
		ePreviewLoaded = 2,
		eVideoDownloading = 3,
		eReadyToPlay = 4,
		ePlaying = 5
	}
	
	public string videoDescription;
	
	
	public FlashMovieClip videoButton;
	public FlashMovieClip progressMeter;
	public MeshRenderer previewplane;
	

	public event TouchableEventHandler OnPlay;
	public event TouchableEventHandler OnPlayEnd;
	public event TouchableEventHandler OnVideoDownloaded;
	
	private WWW dataStream;
	
	public int planeDestinationRenderQueue = 2300;
	
	
	
	protected override void Start()
	{
		base.Start();
		
		// The material is copied so that this item's preview texture and render queue do not
		// change the shared asset or other items.
		previewplane.sharedMaterial = new Material(previewplane.sharedMaterial);
		previewplane.sharedMaterial.renderQueue = planeDestinationRenderQueue;
		
		Touchable tch = GetComponent<Touchable>();
		tch.OnTouchDown += HandleOnTouchDown;
		tch.OnTouchUp += HandleOnTouchUp;
		
		// The button's resting scale; touch down enlarges it by 1.2 and touch up restores it.
		dscl = videoButton.transform.localScale;
		
		StartCoroutine(LoadPreview());
	}
	
	IEnumerator LoadPreview()
	{
		string fullpath = Application.persistentDataPath+"/videos";
		if (!Directory.Exists(fullpath)) Directory.CreateDirectory(fullpath);
		fullpath +=  "/" + lclPreviewFilename;
		
		// A cached preview is read from disk; otherwise it is downloaded, shown, and its raw bytes
		// written under the same name for next time.
		if (File.Exists(fullpath))
		{
			Texture2D newTex = new Texture2D(4, 4, TextureFormat.PVRTC_RGBA4, false);
			
			byte[] picdata = File.ReadAllBytes(fullpath);
			newTex.LoadImage(picdata);
			previewplane.sharedMaterial.mainTexture = newTex;
			
		}
		else
		{
			WWW www = new WWW(pictureUrl);
			while(!www.isDone) yield return null;
			
			if (!string.IsNullOrEmpty(www.error)) 
			{
				Debug.LogError ("------------ VideoItem  on error occurred> " + www.error);
				yield break;
			}
			
			Texture2D newTex = new Texture2D(4, 4, TextureFormat.PVRTC_RGBA4, false);
			www.LoadImageIntoTexture (newTex);
			previewplane.sharedMaterial.mainTexture = newTex;
			
			if (string.IsNullOrEmpty(www.error))
			{
				FileStream fsi = new FileStream(fullpath, FileMode.Create);
				try
				{
					fsi.Write(www.bytes, 0, www.bytes.Length);
				}
				finally
				{
					fsi.Close();
				}
			}
		}
	}
	
	private Vector3 dpos;
	private float dtime;
	
	// Touch down.
	void HandleOnTouchDown (Touchable t)
	{
		dpos = t.transform.position;
		dtime = Time.time;
		videoButton.transform.localScale = dscl * 1.2f;
	}
	
	private Vector3 dscl = Vector3.one;


	
	void HandleOnTouchUp (Touchable t, bool hasbeendragging)
	{
		Vector3 mv = t.transform.position - dpos;
		
		// Counts as a tap when the item moved under 20 units, or under 40 within 0.3 seconds of
		// touch down; e.g. 30 units in 0.2 s plays, while 30 units in 0.5 s is treated as a drag.
		if (mv.magnitude < 20f || (mv.magnitude < 40f && Time.time-dtime<0.3f))
		{
			VideoPlayRequested();
		}
		videoButton.transform.localScale = dscl;
	}
	
	
	void Update()
	{
		
	}


	
	private bool cancelledVideo;

	public void CancelVideoPlayback()
	{
		cancelledVideo = true;
	}
	
	
	private void VideoPlayRequested()
	{
		// Cleared here and checked a frame later in PlayVideoFile, so a CancelVideoPlayback from
		// the carousel in between stops the play.
		cancelledVideo = false;
		
		string fullpath = string.Empty;

		switch (state)
		{
		case eVideoItemState.eUnknown:
			fullpath = Application.persistentDataPath+"/videos";
			if (!Directory.Exists(fullpath)) Directory.CreateDirectory(fullpath);
			fullpath +=  "/" + lclFilename;
			
			if (File.Exists(fullpath))
			{
				StartCoroutine(PlayVideoFile(fullpath));
			}
			else
			{
				StartCoroutine(DownloadVideoFile(fullpath));
			}
			break;
		case eVideoItemState.eReadyToPlay:
			fullpath = Application.persistentDataPath+"/videos";
			fullpath +=  "/" + lclFilename;
			StartCoroutine(PlayVideoFile(fullpath));
			
			break;
		}
	}
	
	private IEnumerator PlayVideoFile(string fullpath)
	{
		// This one-frame delay lets a cancel issued right after the request take effect; a
		// cancelled request restores the button and returns to eUnknown.
		yield return null;
		
		if (cancelledVideo) 
		{
			videoButton.gotoAndStop(0);
			videoButton.visible = true;
			
			videoButton.MeshNeedsUpdate();
			
			state = eVideoItemState.eUnknown;
			
			yield break;
		}
		
		videoButton.visible = false;
		videoButton.MeshNeedsUpdate();

		state = eVideoItemState.ePlaying;
		
		if (OnPlay!=null) OnPlay(this);
		
		// OnPlay fires first so the cinema darkens, then the camera zooms in for 0.3 s before the
		// movie and moves back to playmovie afterwards.
		CameraPositionManager.instance.MoveCameraToPosition("playzoom", 0.3f);
		yield return new WaitForSeconds(0.3f);
		
		
		Handheld.PlayFullScreenMovie(fullpath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		
		CameraPositionManager.instance.MoveCameraToPosition("playmovie", 1.0f);
		
		yield return new WaitForSeconds(0.6f);
		
		
		
		if (OnPlayEnd!=null) OnPlayEnd(this);
		
		videoButton.gotoAndStop(0);
		videoButton.visible = true;
		videoButton.MeshNeedsUpdate();

		// After a play the item stays in eReadyToPlay, so later taps skip the file check.
		state = eVideoItemState.eReadyToPlay;
	}
	
	public bool IsVideoIsDownloaded()
	{
		string fullpath = string.Empty;
		
		fullpath = Application.persistentDataPath+"/videos";
		if (!Directory.Exists(fullpath)) 
			return false;
		fullpath +=  "/" + lclFilename;
		
		if (File.Exists(fullpath))
		{
			return true;
		}
		
		return false;
	}
	
	
	private IEnumerator DownloadVideoFile(string destinationFile)
	{
		dataStream = new WWW(videoUrl);  
		state = eVideoItemState.eVideoDownloading;
		
		if (dataStream != null)
		{
			videoButton.gotoAndStop (1);
			
			// Progress maps onto the meter's frames; e.g. 40 frames at progress 0.5 shows frame
			// 20.
			while (!dataStream.isDone && dataStream.error==null)
			{
				progressMeter.gotoAndStop((int)(progressMeter.numFrames * dataStream.progress));
				yield return null;
			}
			
			if (dataStream.isDone && dataStream.error==null)
			{
				
				try
				{
					// If writing fails, the partial file is removed so that IsVideoIsDownloaded
					// and the offline list do not count it.
					using (FileStream fsi = new FileStream(destinationFile, FileMode.Create))
					{
						fsi.Write(dataStream.bytes, 0, dataStream.bytes.Length);
					}
				}
				catch (IOException e)
				{
					Debug.LogError("Error saving movie " + e.Message);
					File.Delete(destinationFile);
					videoButton.gotoAndStop(3);
					StartCoroutine(ReturnToUnknownState());
					yield break;
				}
				
				
				// Raised before playback, so the cinema records the file in PlayerPrefs even if
				// the movie is then cancelled.
				if (OnVideoDownloaded !=null) OnVideoDownloaded(this);
				
				StartCoroutine(PlayVideoFile(destinationFile));
			}
			else
			{
				videoButton.gotoAndStop(3);
				Debug.LogError("Error downloading movie " + videoUrl);
				
				StartCoroutine(ReturnToUnknownState());
			}
		}
		else
			Debug.LogError("No datastream! " + videoUrl);
	}
	
	/// <summary>
	/// Keeps the error frame for three seconds, then allows a tap to retry from eUnknown.
	/// </summary>
	IEnumerator ReturnToUnknownState()
	{
		yield return new WaitForSeconds(3f);
		state = eVideoItemState.eUnknown;
		videoButton.gotoAndStop(0);
	}
}
