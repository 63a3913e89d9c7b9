/*
 * Runs the level where the player taps goods to send them into a wagon; after six have landed, the
 * wagon-full and outro animations play and the game jumps to scene_080_OffloadGroceries, fading
 * this music. Start hides the gameplay objects, plays the intro, records the level in PlayerPrefs
 * and starts a one-second fade-in. OnIntroAnimFinished loops the gameplay animation and allows
 * input. Each tapped good plays "click" with its collider turned off, and OnGoodAnimFinished
 * counts it when that animation ends.
 */
using UnityEngine;
using System.Linq;

public class PickupGroceries : MonoBehaviour
{
	public FlashMovieClip	mcAnim;
	public FlashMovieClip	mcWagon;
	public FlashMovieClip	mcGlow;
	
          public GameObject[] objDisableDuringCutScene;
          
          public AudioSource	sndMusic1;
          public AudioSource	sndItemFly;
          public AudioSource	sndItemLand;
          
          public Hint	hintPF;
          
	public FlashMovieClip[]	mcGoods;
	
	/// <summary>
	/// Counted when each good's click animation ends, not at the moment it is tapped.
	/// </summary>
	int		numGoodsCollected;
	bool	hasBeenClicked;
	float	glowTimer;
	/// <summary>
	/// False during the intro and again once the wagon is full, and Update ignores all taps while
	/// it is false.
	/// </summary>
	bool	isInputAllowed;
	
	float	sndTargetVolume;
	float	sndTimer;

	// Use this for initialization
	void Start ()
	{
		// When the scene is opened without Main, the splash loader is added and currentScene is
		// set so Main's menu highlights this level.
		if(Main.main == null){
			Application.LoadLevelAdditive("scene_000_SplashLoader");
			Main.currentScene = "Scene_070_PickupGroceries";
		}
		CapeAnalytics.LogEvent("Scene_070_PickupGroceries");
		
		// Setting this key makes the level selectable and shown as visited in Main's scene-select
		// menu.
		PlayerPrefs.SetInt("scene_070_PickupGroceries", 1);
		PlayerPrefs.Save();
		
		mcAnim.play( "intro_cut" );
		mcAnim.addAnimationFinishCallback( "intro_cut", OnIntroAnimFinished );
		
		foreach( GameObject obj in objDisableDuringCutScene )
          {
                obj.SetActive( false );
          }
          
          glowTimer = 10;
          hasBeenClicked = false;
          isInputAllowed = false;
          
          sndTargetVolume = sndMusic1.volume;
          sndMusic1.volume = 0;
          sndTimer = 0;
          
          sndMusic1.Play();
          Main.sndCurrentMusic = sndMusic1;
	}
	
	private void OnIntroAnimFinished(TubeEvent te)
	{
          mcAnim.play( "gameplay", true );
          
          foreach( GameObject obj in objDisableDuringCutScene )
          {
                obj.SetActive( true );
          }

          isInputAllowed = true;
          
          hintPF.Begin();
     }
     
     private void OnWagonFullAnimFinished(TubeEvent te)
     {
          // The wagon is hidden while "gameplay over" plays, and the scene jump waits for that
          // animation to finish.
          mcAnim.play( "gameplay over" );
          mcWagon.gameObject.SetActive( false );
          mcAnim.addAnimationFinishCallback( "gameplay over", OnOutroAnimFinished );
     }
     
     private void OnOutroAnimFinished(TubeEvent te)
     {
        Main.main.JumpToScene( "scene_080_OffloadGroceries" , sndMusic1 );
     }
     
     private void OnGoodAnimFinished(TubeEvent te)
     {
          numGoodsCollected++;

          // All goods share one fly and one land source, so each landing stops whatever fly sound
          // is playing.
          sndItemFly.Stop();
          sndItemLand.Play();
		
          // The level ends only when the count equals 6, whatever the length of mcGoods.
          if( numGoodsCollected == 6 )
          {
               mcWagon.play( "wagon_full" );
               mcWagon.addAnimationFinishCallback( "wagon_full", OnWagonFullAnimFinished );
               isInputAllowed = false;
               hintPF.Stop();
               }
     }
     
     private void OnGlowAnimFinished(TubeEvent te)
     {
          if( !hasBeenClicked )
          {
          }
     }

	// Update is called once per frame
	void Update ()
	{
		// Escape goes back to the previous level.
		if(Input.GetKeyDown(KeyCode.Escape)){
			Main.main.JumpToScene("scene_060_TractorTransport");
		}
		
		// The music fades in over one second: after 0.5 s it is at half the target, and Min holds
		// it at the target once the timer passes 1.
		if( sndTimer < 1 )
		{
               sndTimer += Time.deltaTime;
               sndMusic1.volume = Mathf.Min( sndTimer, 1 ) * sndTargetVolume;
          }
          
		if( isInputAllowed )
		{
	        	for(	int i = 0, cnt = Utils.GetNumInputPoints();
		        		i < cnt;
			        	++i	)
			{
				if( !Utils.GetInputPointDown( i ) )
					continue;
				
				Vector2 touch = Utils.GetInputPoint( i );
				Ray ray = Camera.main.ScreenPointToRay (touch);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
				    FlashMovieClip	hitMC = hit.collider.gameObject.GetComponent<FlashMovieClip>();
				    
				    // Only clips listed in mcGoods react; a hit on any other collider is ignored.
				    if( mcGoods.Contains( hitMC ) )
				    {
                              hasBeenClicked = true;
                              hitMC.play( "click" );
                              hitMC.addAnimationFinishCallback( "click", OnGoodAnimFinished );
                              // Turning off the collider keeps a good from being tapped and
                              // counted twice while its animation plays.
                              hit.collider.enabled = false;

                              sndItemFly.Play();
                              
                              hitMC.GetComponent<Hintable>().IsActive = false;
                              hintPF.Reset();
                         }
				}
		     }
		}
	}
}
