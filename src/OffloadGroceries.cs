/*
 * Runs the level where the player drags goods from a pile onto anchor points, first for pile 1 and
 * then for pile 2, after which an outro animation jumps to scene_090_IceCream. Start plays the
 * intro with the gameplay objects hidden, records the level in PlayerPrefs and starts fading the
 * music in; OnIntroDone then enables play and starts the hint. In Update, a tap on PileCollider
 * grabs the next good, which then follows that touch and snaps to the nearest free anchor within
 * 70 units. On release, the good is either placed or returned to the pile. When a pile empties,
 * the release branch swaps the shared anchor, pile and goods references over to pile 2.
 */
using UnityEngine;
using System.Linq;

public class OffloadGroceries : MonoBehaviour
{
	public FlashMovieClip	mcAnim;
	
	public FlashMovieClip	mcPile1;
	public FlashMovieClip	mcPile2;
	
	public FlashMovieClip[]	mcGoods1;
	public FlashMovieClip[] mcGoods2;
	
	public Transform[]	mcAnchors1;
	public Transform[]	mcAnchors2;
	
        public GameObject[] objDisableDuringCutScene;
        public GameObject[] objDisableUntilFruitStand;

        public FlashMovieClip	mcAnimOverlay;
	public FlashMovieClip	mcFader;
	public FlashMovieClip	mcShopKeeper;

        public Hint				hintPF;
        public Hintable			pileAHintable;
        public Hintable			pileBHintable;

        public AudioSource	sndMusic;
	public AudioSource	sndItemGrab;
	public AudioSource	sndItemSnap;
	
	/// <summary>
	/// 0 while the player works pile 1, and 1 after the switch to pile 2.
	/// </summary>
	int		numPilesCompleted;
	/// <summary>
	/// The count shown by the pile clip, whose animation labels are the numbers themselves; a grab
	/// lowers it and a failed drop raises it again.
	/// </summary>
	int		numGoodsRemaining;
	/// <summary>
	/// Index of the next good to hand out from clipCurrentGoods, and also the cap that stops grabs
	/// once all goods are placed.
	/// </summary>
	int		numGoodsPlaced;
	
	bool	isDragging;
	bool	isSnapped;
	/// <summary>
	/// Refers to mcAnchors1 or mcAnchors2 directly, so nulling a filled anchor writes into that
	/// array, and null entries are skipped in the search.
	/// </summary>
	Transform[]	currentAnchors;
	FlashMovieClip	clipGrabbed;
	
	FlashMovieClip	clipCurrentPile;
	FlashMovieClip[] clipCurrentGoods;
	bool	isPlayingIntro;
	
	/// <summary>
	/// The input point that started the drag, followed until it reports release.
	/// </summary>
	Utils.UtilTouch	dragTouch;
	
	float	sndTargetVolume;
	float	sndTimer;

	// Use this for initialization
	void Start ()
	{
		// When the scene is opened without Main, the splash loader is added and currentScene is
		// set so Main's menu highlights this level.
		if(Main.main == null){
			Application.LoadLevelAdditive("scene_000_SplashLoader");
			Main.currentScene = "Scene_080_OffloadGroceries";
		}
		CapeAnalytics.LogEvent("Scene_080_OffloadGroceries");
		
  		  // Setting this key makes the level selectable and shown as visited in Main's
  		  // scene-select menu.
  		  PlayerPrefs.SetInt("scene_080_OffloadGroceries", 1);
  		  PlayerPrefs.Save();
		
		mcAnim.play( "intro_cut" );
		mcAnim.addAnimationFinishCallback( "intro_cut", OnIntroDone );

    		mcAnimOverlay.play( "intro_cut" );
    		mcFader.gameObject.SetActive( true );
    		mcFader.play( "fade_in" );
    		mcShopKeeper.play( "idle", true );
    		isPlayingIntro = true;

          foreach( GameObject obj in objDisableDuringCutScene )
          {
                obj.SetActive( false );
          }
          
          foreach( GameObject obj in objDisableUntilFruitStand )
          {
                obj.SetActive( false );
          }

          numPilesCompleted = 0;
          numGoodsPlaced = 0;
          // The pile starts with as many goods as mcGoods1 holds, and the count is played as a
          // label; 3 goods play "3".
          numGoodsRemaining = mcGoods1.Count();
          mcPile1.play( "" + numGoodsRemaining );
          isDragging = false;
          dragTouch = null;
          isSnapped = false;
          clipGrabbed = null;
          currentAnchors = mcAnchors1;
          clipCurrentPile = mcPile1;
          clipCurrentGoods = mcGoods1;
          
          // The volume set in the Inspector becomes the fade-in target, and playback starts from
          // silence.
          sndTargetVolume = sndMusic.volume;
          sndMusic.volume = 0;
          sndTimer = 0;
          
          sndMusic.Play();
          // Registering the music lets Main's level select fade it out when the player leaves.
          Main.sndCurrentMusic = sndMusic;
     }
     
     private void OnIntroDone(TubeEvent ev)
     {
    		isPlayingIntro = false;
               mcAnim.play( "bunke_01" );
               mcAnimOverlay.play( "bunke_01" );
               mcFader.gameObject.SetActive( false );
          foreach( GameObject obj in objDisableDuringCutScene )
          {
                obj.SetActive( true );
          }
          
          // Gameplay objects and the hint only start once the intro cut has finished.
          hintPF.Begin();
     }
     
     /// <summary>
     /// Runs when "bunke_02" finishes, and only then shows the objects held back for the second
     /// pile.
     /// </summary>
     private void OnFruitStandReady(TubeEvent ev)
     {
          foreach( GameObject obj in objDisableUntilFruitStand )
          {
                obj.SetActive( true );
          }
     }
     
     private void OnOutroDone(TubeEvent ev)
     {
        Main.main.JumpToScene( "scene_090_IceCream" , sndMusic );
     }
     
     private void OnFadeOutBegin(TubeEvent ev)
     {
     }
     
     private void OnShopKeeperPointDone(TubeEvent ev)
     {
    		mcShopKeeper.play( "idle", true );
     }
     
     /// <summary>
     /// Hides every gameplay object and good. It is reached both by the frame-647 callback and by
     /// the check in Update, and repeated calls just deactivate the same objects again.
     /// </summary>
     private void OnFadeOutDone(TubeEvent ev)
     {
          foreach( GameObject obj in objDisableDuringCutScene )
          {
                obj.SetActive( false );
          }
          
          foreach( GameObject obj in objDisableUntilFruitStand )
          {
                obj.SetActive( false );
          }
          
          foreach( FlashMovieClip mc in mcGoods1 )
         {
               mc.gameObject.SetActive( false );
         }
         
         foreach( FlashMovieClip mc in mcGoods2 )
         {
               mc.gameObject.SetActive( false );
         }
     }
     
     private void OnFinalFadeOutBegin(TubeEvent ev)
     {
     }

	// Update is called once per frame
	void Update ()
	{
		// Escape goes back to the previous level.
		if(Input.GetKeyDown(KeyCode.Escape)){
			Main.main.JumpToScene("scene_070_PickupGroceries");
		}
		
		// The music fades in over one second: after 0.25 s it is at a quarter of the target, and
		// Min holds it at the target once the timer passes 1.
		if( sndTimer < 1 )
		{
               sndTimer += Time.deltaTime;
               sndMusic.volume = Mathf.Min( sndTimer, 1 ) * sndTargetVolume;
          }
          
		if( isPlayingIntro )
		     return;

          // While the outro is playing past frame 647, this hides the scene again every frame.
          if( mcAnim.isPlaying && mcAnim.curFrame > 647 )
          {
               OnFadeOutDone( null );
          }

		// INPUT
		for(	int i = 0, cnt = Utils.GetNumInputPoints();
				i < cnt;
				++i	)
		{
			if( !Utils.GetInputPointDown( i ) )
				continue;
				
			// Only one good can be held at a time, so new presses are ignored during a drag.
			if( !isDragging )
			{
				Vector2 touch = Utils.GetInputPoint( i );
				Ray ray = Camera.main.ScreenPointToRay (touch);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
				    // The cap on numGoodsPlaced stops more grabs once every good of the current
				    // pile is out.
				    if( hit.collider.name == "PileCollider" && numGoodsPlaced < clipCurrentGoods.Length )
				    {
                              numGoodsRemaining--;
                              clipCurrentPile.play( "" + numGoodsRemaining );
                              
                              sndItemGrab.Play();
                              
                              isDragging = true;
                              dragTouch = Utils.GetTouch( i );
                              // Goods are handed out in array order, and a good dropped off-anchor
                              // is handed out again next time because the index did not advance.
                              clipGrabbed = clipCurrentGoods[ numGoodsPlaced ];
                              clipGrabbed.gameObject.SetActive( true );
                              
                              mcShopKeeper.play( "point" );
                              mcShopKeeper.addAnimationFinishCallback( "point", OnShopKeeperPointDone );
				    hintPF.Reset();
				    }
				}
		     }
		}
		
		// DRAG
		if( isDragging )
		{
			Vector3 dragPos = Camera.main.ScreenToWorldPoint( dragTouch.GetPoint() );
			// Any depth from the camera conversion is replaced by a fixed z of -100 for the
			// dragged good.
			dragPos.z = -100;
			
			clipGrabbed.gameObject.transform.position = dragPos;
			
			// Each anchor closer than the best distance so far becomes the new best and moves the
			// good onto itself, so after the loop the good sits on the nearest anchor within 70
			// units.
			float		bestRange = 70;
			Transform	bestTarget = null;
			int bestTargetIdx = 0;
			int counter = 0;
			
			foreach( Transform t in currentAnchors )
			{
			     if( t )
			     {
                         Vector3 testPos = t.position;
                         testPos.z = dragPos.z;
                         float testRange = (testPos - dragPos).magnitude;
                         
                         if( testRange < bestRange )
                         {
                              bestRange = testRange;
                              bestTarget = t;
                              bestTargetIdx = counter;
                              
                              clipGrabbed.gameObject.transform.position = t.position;
                              clipGrabbed.play( "snap" );
                              
                              // The snap sound plays only on the change from unsnapped to snapped,
                              // not once per frame.
                              if( !isSnapped )
                              {
                                   sndItemSnap.Play();
                              }
                              
                              isSnapped = true;
                         }
                    }
                    counter++;
			}
			
			// When the good leaves every anchor's range, it goes back to frame 0 and unsnapped.
			if( isSnapped && bestTarget == null )
			{
			     clipGrabbed.gotoAndStop( 0 );
			     isSnapped = false;
			}
			
			if( dragTouch.GetUp() )
			{
			     isDragging = false;
			     dragTouch = null;
			     
			     if( bestTarget != null )
			     {
			          numGoodsPlaced++;
			          
			          // The count drops on grab and comes back on a failed drop, so reaching 0
			          // here means the last good of this pile was just placed.
			          if( numGoodsRemaining == 0 )
			          {
			               // The second pile is finished, so the outro plays and the frame
			               // callbacks at 637, 647 and 1005 are registered, with the jump made
			               // when it ends.
			               if( numPilesCompleted == 1 )
			               {
			                    mcAnim.play( "gameplay_slut" );
                    		               mcAnim.addAnimationFinishCallback( "gameplay_slut", OnOutroDone );
                    		               
                    		               mcAnim.addFrameCallback( 637, OnFadeOutBegin );
                    		               mcAnim.addFrameCallback( 647, OnFadeOutDone );
                    		               mcAnim.addFrameCallback( 1005, OnFinalFadeOutBegin );
                    		               mcAnimOverlay.play( "gameplay_slut" );
                    		
                    		               pileBHintable.IsActive = false;
                    		          }
                    		          else
                    		          {
                    		               // The first pile is finished, so play moves to pile 2
                    		               // with its own anchors and goods, a count of 2 and the
                    		               // placed index reset.
                    		               mcAnim.play( "bunke_02" );
                    		               mcAnim.addAnimationFinishCallback( "bunke_02", OnFruitStandReady );
                    		               mcAnimOverlay.play( "bunke_02" );
                    		
                    		               currentAnchors = mcAnchors2;
                    		               clipCurrentPile = mcPile2;
                    		               mcPile2.play( "enter" );
                    		               clipCurrentGoods = mcGoods2;
                    		               numGoodsRemaining = 2;
                    		               numGoodsPlaced = 0;
                    		               numPilesCompleted++;
                    		               pileAHintable.IsActive = false;
                    		               pileBHintable.IsActive = true;
                    		          }
			          }
			          else
			          {
			               // Clearing the filled anchor keeps later goods from snapping onto it;
			               // the last good of a pile skips this because the arrays are swapped or
			               // the level ends.
			               currentAnchors[ bestTargetIdx ] = null;
			          }
			     }
			     else
			     {
			          // On a failed drop, the good goes back into the pile count, is parked at
			          // (10000, 10000), reset and hidden, and numGoodsPlaced stays unchanged.
			          numGoodsRemaining++;
			          clipCurrentPile.play( "" + numGoodsRemaining );
			          
			          clipGrabbed.gameObject.transform.position = new Vector3( 10000, 10000, 0 );
			          clipGrabbed.gotoAndStop( 0 );
			          clipGrabbed.gameObject.SetActive( false );
			          isSnapped = false;
			     }
			     
			     clipGrabbed = null;
			}
		}
	}
}
