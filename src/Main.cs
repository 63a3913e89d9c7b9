/*
 * Keeps one controller alive across scene loads that runs the curtain transition between levels
 * and drives a scene-select menu in the screen corner. Each frame, Update raycasts every newly
 * pressed input point against the menu button, the menu's collider pivot, the back arrow and the
 * per-level colliders, and a valid level pick calls JumpToScene. JumpToScene blocks overlapping
 * transitions with isBusyJumpingToOtherScene and starts the SceneShift coroutine. SceneShift waits
 * for the menu to close, shuts the loader curtain while fading the given music, loads the level
 * asynchronously and then reopens the curtain. Level scripts reach this controller through the
 * static main, and they share currentScene and sndCurrentMusic with it.
 */
using UnityEngine;
using System;
using System.Collections;

public class Main : MonoBehaviour
{
	public enum eFenlatiaGameState
	{
		init,
		splash,
		doingstuff
	}
	
	public static bool		isLoadedFromScene;
	public AudioSource	sndCurtainOpen;
	public AudioSource	sndCurtainClose;
	
	public UnityEngine.Object[]	scenes;
	
	[SerializeField] FlashMovieClip		loader;
	[SerializeField] FlashMovieClip		blackFadeLayer;
	[SerializeField] FlashMovieClip		greenFadeLayer;
	[SerializeField] FlashMovieClip		backarrow;
	[SerializeField] FlashMovieClip		icons;
	public FlashMovieClip	mcSceneSelect;
	public FlashMovieClip	mcSceneSelectButton;
	
	public Transform pivotSceneSelectColliders;
	/// <summary>
	/// True once the corner button has opened the menu, and set again when the enter animation
	/// ends; it gates level picks and the branches that close the menu.
	/// </summary>
	private bool isSceneSelectReadForInput = false;
	
	/// <summary>
	/// Set by JumpToScene and cleared only at the very end of SceneShift, so any jump requested
	/// during a transition is dropped.
	/// </summary>
	private bool isBusyJumpingToOtherScene = false;
	
	private eFenlatiaGameState state = eFenlatiaGameState.init;

	public static string currentScene;

	public Camera mycam;
	
	public static int boatType=0;
	
	public static int num_playthroughs;

	public static Main main = null;
    
    private AudioSource sndPermanentMusic;
    /// <summary>
    /// Level scripts assign their music here in Start; Update passes it to JumpToScene for menu
    /// picks so it fades, and SceneShift clears it once faded.
    /// </summary>
    public static AudioSource sndCurrentMusic;

    /// <summary>
    /// Passing the source already held does nothing; passing a different one destroys the old
    /// source's GameObject first, and a non-null new source is kept alive across loads. Passing
    /// null just destroys the current one.
    /// </summary>
    public void		SetPermanentMusicObject( AudioSource snd )
    {
        if( sndPermanentMusic )
        {
            if( snd == sndPermanentMusic ) return;

            Destroy( sndPermanentMusic.gameObject );
            sndPermanentMusic = null;
        }

        sndPermanentMusic = snd;

        if( snd )
            DontDestroyOnLoad( snd.gameObject );
    }

    public AudioSource	GetPermanentMusicObject()
    {
        return sndPermanentMusic;
    }
    
	void	Awake()
	{
		// Assigned in Awake as well as Start so level scripts running their own Start can already
		// find the controller.
		main = this;
		boatType = 0;
	}

	void SnapSceneSelectButtonToCorner()
	{
		// The screen point sits 0.175 of the screen height in from the right edge and 0.05 of the
		// height down from the top; on a 1920x1080 screen that is (1731, 1026).
		Vector3 p = mycam.ScreenToWorldPoint(new Vector3 (Screen.width - Screen.height*0.175f, Screen.height - Screen.height*0.05f, mycam.nearClipPlane));
		p.z = -300;
		mcSceneSelectButton.transform.position = p;
	}

	/// <summary>
	/// Runs when the menu's enter animation finishes, and highlights the button for the current
	/// level by matching "020" to "090" in the scene name. For example, "scene_050_Crane" contains
	/// "050", so "sc050_button" plays.
	/// </summary>
	void OnSceneSelectReady(TubeEvent ev)
	{
		if (currentScene != null)
			for (int i=20; i <= 90; i += 10)
				if (currentScene.Contains("0" + i))
					mcSceneSelect.play("sc0" + i + "_button", true);

		pivotSceneSelectColliders.gameObject.SetActive(true);
		isSceneSelectReadForInput = true;
	}
	

	void	Start()
	{
		main = this;
		// Without this, the LoadLevelAsync in SceneShift would destroy the controller together
		// with its menu and curtain.
		DontDestroyOnLoad (this);
		pivotSceneSelectColliders.gameObject.SetActive(false);
		mcSceneSelect.gotoAndStop(0);
		SnapSceneSelectButtonToCorner();
		isSceneSelectReadForInput = false;
		isBusyJumpingToOtherScene = false;
		// The button stays hidden until SceneShift reaches a scene that is neither the splash
		// ("010") nor CinemaScene.
		mcSceneSelectButton.gameObject.SetActive(false);
	}

	void Update()
	{
		// The button is re-placed every frame so it follows changes to the screen size or the
		// camera.
		SnapSceneSelectButtonToCorner();
		
		for(	int i = 0, cnt = Utils.GetNumInputPoints();
				i < cnt;
				++i	)
		{
			if( !Utils.GetInputPointDown( i ) )
				continue;

			Vector2 touch = Utils.GetInputPoint( i );
			Ray ray = mycam.ScreenPointToRay(touch);
			Debug.Log (" isSceneSelectReadForInput: " + isSceneSelectReadForInput);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit))
			{
				Debug.Log (hit.collider.name + " is hit.");
				FlashMovieClip hitMC = hit.collider.gameObject.GetComponent<FlashMovieClip>();
				// The button only opens the menu; a tap on it while the menu is open changes
				// nothing.
				if (hitMC == mcSceneSelectButton) {
					if (!isSceneSelectReadForInput) {
						mcSceneSelectButton.play("click");
						mcSceneSelect.play("enter");
						mcSceneSelect.addAnimationFinishCallback("enter", OnSceneSelectReady);
						isSceneSelectReadForInput = true;

						// Each button's frame is 1 minus the level's stored flag, so a level that
						// has been started (flag 1) shows frame 0 and an unvisited one (default 0)
						// shows frame 1.
						mcSceneSelect.transform.FindChild("mc_btn30").GetComponent<FlashMovieClip>().gotoAndStop(1 - PlayerPrefs.GetInt("scene_030_SailBoat", 0));
						mcSceneSelect.transform.FindChild("mc_btn40").GetComponent<FlashMovieClip>().gotoAndStop(1 - PlayerPrefs.GetInt("scene_040_PickupHay", 0));
						mcSceneSelect.transform.FindChild("mc_btn50").GetComponent<FlashMovieClip>().gotoAndStop(1 - PlayerPrefs.GetInt("scene_050_Crane", 0));
						mcSceneSelect.transform.FindChild("mc_btn60").GetComponent<FlashMovieClip>().gotoAndStop(1 - PlayerPrefs.GetInt("scene_060_TractorTransport", 0));
						mcSceneSelect.transform.FindChild("mc_btn70").GetComponent<FlashMovieClip>().gotoAndStop(1 - PlayerPrefs.GetInt("scene_070_PickupGroceries", 0));
						mcSceneSelect.transform.FindChild("mc_btn80").GetComponent<FlashMovieClip>().gotoAndStop(1 - PlayerPrefs.GetInt("scene_080_OffloadGroceries", 0));
						mcSceneSelect.transform.FindChild("mc_btn90").GetComponent<FlashMovieClip>().gotoAndStop(1 - PlayerPrefs.GetInt("scene_090_IceCream", 0));
				    }
				}
				else if (hit.collider.transform == pivotSceneSelectColliders) {
					// A tap on the pivot's own collider closes an open menu without choosing a
					// level.
					if (isSceneSelectReadForInput)
					{
						mcSceneSelectButton.play("static");
						mcSceneSelect.play("exit");
						isSceneSelectReadForInput = false;
						pivotSceneSelectColliders.gameObject.SetActive(false);
					}
				}
				else if (hitMC == backarrow && Main.currentScene == "CinemaScene")
				{
					// The back arrow only acts in CinemaScene, where it returns to the splash
					// scene.
					HideBackArrow();
					JumpToScene("scene_010_Splash");
				}
				else if (isSceneSelectReadForInput) 
				    for (int level = 20; level <= 90; level += 10)
                        if (hit.collider.name.Contains ("0" + level) && PlayerPrefs.HasKey(hit.collider.name))
                        {
                            // The collider name is both the scene name and the PlayerPrefs key
                            // that each level sets in its Start, so only levels already visited
                            // can be picked; the current music is handed over so it fades out.
                            mcSceneSelect.play("exit");
                            pivotSceneSelectColliders.gameObject.SetActive(false);
                            isSceneSelectReadForInput = false;
                            JumpToScene(hit.collider.name, sndCurrentMusic);
                        }
			}
			else if (isSceneSelectReadForInput) 
			{
				// A tap that hits no collider at all closes an open menu.
				mcSceneSelectButton.play("static");
				mcSceneSelect.play("exit");
				isSceneSelectReadForInput = false;
				pivotSceneSelectColliders.gameObject.SetActive(false);
			}
		}		
	}
	
	/// <summary>
	/// Sets state to doingstuff, then waits one frame and 0.3 s before fading in the green layer
	/// and the icons. After another 1 s it plays the black layer's default, and 3 s later it fades
	/// both out and sets state to splash.
	/// </summary>
	IEnumerator FadeInStartSequence()
	{
		state = eFenlatiaGameState.doingstuff;
		yield return null;
		yield return new WaitForSeconds(0.3f);
		greenFadeLayer.play( "fadein" );
		icons.play( "fadein" );
		
		greenFadeLayer.play( "in" );
		
		yield return new WaitForSeconds(1.0f);
		
		blackFadeLayer.play( string.Empty );
		
		yield return new WaitForSeconds(2.0f);
		
		yield return new WaitForSeconds(1.0f);

		greenFadeLayer.play( "out" );
		icons.play( "fadeout" );
		
		state = eFenlatiaGameState.splash;
	}
		
	
	public void	JumpToScene( string scenename , AudioSource snd_fade = null )
	{
		Debug.Log ("JumpToScene: " + scenename);
		if(isBusyJumpingToOtherScene) return;
		
		isBusyJumpingToOtherScene = true;
		
		pivotSceneSelectColliders.gameObject.SetActive(false);
		mcSceneSelectButton.gameObject.SetActive(false);
		// Starting the exit here lets the wait loop at the top of SceneShift end.
		if (mcSceneSelect.isPlaying) {
			mcSceneSelect.play("exit");
			isSceneSelectReadForInput = false;
		}
		StartCoroutine( SceneShift( scenename , snd_fade ) );
	}

	IEnumerator		SceneShift(string scenename, AudioSource snd_fade)
	{
		yield return null;

		// The starting volume is captured so the fade scales down from it.
		float	snd_volume = snd_fade ? snd_fade.volume : 0.0f;
		float	snd_timer = 1.0f;

		while(mcSceneSelect.isPlaying)
			yield return null;
		
		loader.play( "close" );
		sndCurtainClose.Play ();
		
		while( loader.isPlaying )
		{
			if( snd_fade )
			{
				// The volume falls linearly over one second while the curtain closes; a source at
				// 0.8 is at 0.4 after 0.5 s.
				snd_timer -= Time.deltaTime;
				snd_fade.volume = snd_volume * snd_timer;
			}

			yield return null;
		}
		
		// The faded source is cleared from the shared slots so it is not handed on again, and
		// permanent music is destroyed through SetPermanentMusicObject.
		if( snd_fade != null && snd_fade == sndCurrentMusic )
			sndCurrentMusic = null;
			
		if( snd_fade != null && snd_fade == sndPermanentMusic )
            SetPermanentMusicObject( null );

		Application.LoadLevelAsync( scenename );
		
		while( Application.isLoadingLevel )
			yield return null;

		// currentScene changes only after the load has finished, so the checks below see the new
		// scene.
		currentScene = scenename;
		
		if(!currentScene.Contains ("010") && currentScene != "CinemaScene")
		{
			mcSceneSelectButton.play ("static");
			mcSceneSelectButton.gameObject.SetActive(true);
			isSceneSelectReadForInput = false;
		}

		loader.play( "open" );
		sndCurtainOpen.Play ();
		
		while( loader.isPlaying )
			yield return null;
			
		if(currentScene == "CinemaScene"){
			ShowBackArrow();
		}

		// The flag is cleared only after the open animation ends, so the next jump has to wait for
		// the whole sequence.
		isBusyJumpingToOtherScene = false;
	}

	/// <summary>
	/// Plays the curtain without loading anything, for callers that handle their own loading.
	/// </summary>
	public void ShowLoader() {
		loader.play( "close" );
	}

	public void HideLoader() {
		loader.play( "open" );
	}
	
	public void ShowBackArrow() {
		backarrow.play( "appear" );
		// Puts the arrow at the camera's top-left corner, using orthographicSize as half the view
		// height and orthographicSize times aspect as half the width. With size 384 and aspect
		// 4/3, the offset is (-512, +384).
		Vector3 p = mycam.transform.position;
		p.z = backarrow.transform.position.z;
		p.y += mycam.orthographicSize;
		p.x -= mycam.orthographicSize * mycam.aspect;
		backarrow.transform.position = p;
	}
	
	public void HideBackArrow() {
		backarrow.play( "disappear" );
	}
}
