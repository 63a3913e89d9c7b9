/*
 * Runs a farm scene in two phases: first the player builds a barn bottom and then a barn top from
 * three choices each, and then moves hay with a crane. In the crane phase the player drags a hook
 * from its top to the bottom to pick up a bale, then back up so the boys throw it onto the upper
 * stack, or drags a bale from the pile to the horse. Start sets up the counts and plays the intro,
 * whose end shows the build choices. The two build coroutines end in startCraneMode. Update drives
 * everything after that, moving currentState toward nextState while a drag is active. It leaves
 * for the tractor scene once collected plus fed bales reach the total, or five seconds after the
 * pile runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Graphesium;

public class Crane : MonoBehaviour
{

	/// <summary>
	/// States of the hook and bale. A move is in progress while nextState differs from
	/// currentState, and Update only acts on the state in nextState.
	/// </summary>
	enum CraneState {
		NOT_READY = 0,
		CRANE_EMPTY,
		CRANE_DOWN,
		CRANE_HAY_UP,
		CRANE_HAY_UP_END,
		FEED_HORSE,
	}

	/// <summary>
	/// Frame ranges of mcCrane: 1 to 28 show the hook going down, and 29 to 59 show it coming up.
	/// </summary>
	const int firstCraneFrameMovingDown = 1;
	const int lastCraneFrameMovingDown = 28;
	const int firstCraneFrameMovingUp = 29;
	const int lastCraneFrameMovingUp = 59;
	/// <summary>
	/// Number of bales the horse can eat. The second bale plays the looping eat clip and counts
	/// toward the early scene exit in Update.
	/// </summary>
	const int maxHorseBales = 2;
	
	public FlashMovieClip mcAnim;
	public FlashMovieClip mcCrane;
	public FlashMovieClip mcBoys;
	public FlashMovieClip mcStackDown;
	public FlashMovieClip mcStackUp;
	public FlashMovieClip mcHorse;
	public FlashMovieClip mcHorseBale;
	public FlashMovieClip mcGlowPile;
	public FlashMovieClip mcGlowCrane;

	public Transform pivotBalePos;
	public Transform pivotPilePos;

	public AudioSource sndMusic;
	public AudioSource sndCraneUp;
	public AudioSource sndCraneDown;
	public AudioSource sndHookHay;
	public AudioSource sndThrowHay;
	public AudioSource sndTractorLoop;

	public Hintable CraneHintable;
	public Hint hintPF;
	
	private CraneState currentState;
	private CraneState nextState;
	/// <summary>
	/// Remaining bales are those still on the lower pile, collected bales are on the upper stack,
	/// and fed bales went to the horse. Collected plus fed is compared with the total to finish.
	/// </summary>
	private int numHayBalesRemaining;
	private int numHayBalesCollected;
	private int numHayBalesFedToHorse;
	private int numTotalHayBales;
	private bool isHorseEating;
	private bool areBoysWorking;
	private bool areBoysCarryingBale;
	private bool isDragging;
	private bool hasClickedPile;
	private bool hasClickedCrane;
	private bool isTweening;
	/// <summary>
	/// Counts down idle seconds before the untouched hook starts sliding back up. Any click puts it
	/// back to 10.
	/// </summary>
	private float glowTimer;
	/// <summary>
	/// Screen-space y of the HookPosUp and HookPosDown children, taken once in Start. Up is the
	/// larger value, and the drag is clamped between the two.
	/// </summary>
	private float posHookUp;
	private float posHookDown;
	private float continueTimer;
	private Transform colliderHook;
	private float horseEatTimer;
	/// <summary>
	/// Set to 1 each frame the hook is dragged and faded at 4 per second. From 1 it reaches silence
	/// in 0.25 s.
	/// </summary>
	private float craneVolume;

	/// <summary>
	/// Touch that owns the current drag. Its point replaces the mouse position while isDragging is
	/// set.
	/// </summary>
	Utils.UtilTouch dragTouch;
	
	void Start ()
	{
		// No Main object means the scene was opened on its own. The splash loader is added and
		// told which scene is current.
		if (Main.main == null) {
			Application.LoadLevelAdditive("scene_000_SplashLoader");
			Main.currentScene = "Scene_050_Crane";
		}
		
		CapeAnalytics.LogEvent ("Scene_050_Crane");
		PlayerPrefs.SetInt ("scene_050_Crane", 1);
		PlayerPrefs.Save ();
		
		sndTractorLoop.Play();
		
		mcAnim.play("intro_cut", false, false);
		// The end of the intro enables input and brings in the build choices.
		mcAnim.addAnimationFinishCallback("intro_cut", OnIntroDone);

		mcHorse.play("horse_idle", true, false);

		currentState = CraneState.CRANE_EMPTY;
		nextState = CraneState.CRANE_EMPTY;
		// Seven bales start on the pile.
		numTotalHayBales = 7;
		numHayBalesRemaining = 7;
		numHayBalesCollected = 0;
		numHayBalesFedToHorse = 0;
		isHorseEating = false;
		areBoysWorking = false;
		areBoysCarryingBale = false;
		isDragging = false;
		dragTouch = null;
		glowTimer = 10.0f;
		hasClickedPile = false;
		hasClickedCrane = false;
		isInpuAllowed = false;
		craneVolume = 0.0f;
		continueTimer = 0.0f;
		// Hook limits are turned into screen coordinates so they can be compared directly with
		// pointer positions.
		posHookUp = (Camera.main.WorldToScreenPoint(transform.Find("HookPosUp").transform.position)).y;
		posHookDown = (Camera.main.WorldToScreenPoint(transform.Find("HookPosDown").transform.position)).y;
		colliderHook = transform.Find("HookCollider").transform;
		
		// Own music starts only when no permanent music carries over from an earlier scene.
		if ((Main.main == null || Main.main.GetPermanentMusicObject() == null))
		{
			sndMusic.Play();
			Main.sndCurrentMusic = sndMusic;
		}
	}
	
	
	/// <summary>
	/// Maps the pointer's screen y to a down frame. Above the top gives frame 1, below the bottom
	/// gives 28, and between them it is linear and truncated. With up 500, down 200 and y 350:
	/// percent 0.5, 0.5*27+1 = 14.5, so frame 14.
	/// </summary>
	int GetCraneFrameMovingDownFromScreenY(float screen_y)
	{
		if  (screen_y > posHookUp)
		{
			return firstCraneFrameMovingDown;
		}
		else if (screen_y < posHookDown)
		{
			return lastCraneFrameMovingDown;
		}
		else
		{
			float percent = (posHookUp - screen_y) / Math.Abs(posHookUp - posHookDown);
			int frame = (int)(percent * Math.Abs(lastCraneFrameMovingDown - firstCraneFrameMovingDown) + firstCraneFrameMovingDown);
			frame = Math.Max(Math.Min(frame, lastCraneFrameMovingDown), firstCraneFrameMovingDown);
			return frame;
		}
	}

	/// <summary>
	/// Reverse mapping for the up frames. Below the bottom gives 29, above the top gives 59. With
	/// up 500, down 200 and y 350: percent 0.5, 0.5*30+29 = 44.
	/// </summary>
	int GetCraneFrameMovingUpFromScreenY(float screen_y)
	{
		if  (screen_y > posHookUp)
		{
			return lastCraneFrameMovingUp;
		}
		else if (screen_y < posHookDown)
		{
			return firstCraneFrameMovingUp;
		}
		else
		{
			float percent = (screen_y - posHookDown) / Math.Abs(posHookUp - posHookDown);
			int frame = (int)(percent * Math.Abs(lastCraneFrameMovingUp - firstCraneFrameMovingUp) + firstCraneFrameMovingUp);
			frame = Math.Max(Math.Min(frame, lastCraneFrameMovingUp), firstCraneFrameMovingUp);
			return frame;
		}
	}

	/// <summary>
	/// Linear between the hook heights: frame 0 gives posHookUp and frame 27 gives posHookDown, on
	/// screen; the collider goes to the world point of that height.
	/// </summary>
	void UpdateColliderFromCraneFrame(float frame)
	{
		// The collider's screen x and depth are kept, and only its screen y is replaced before it
		// is converted back to world space.
		Vector3 newposition = Camera.main.WorldToScreenPoint(colliderHook.position);
		newposition.y = posHookUp + (posHookDown - posHookUp) * (frame / (lastCraneFrameMovingDown - firstCraneFrameMovingDown));
		colliderHook.position = Camera.main.ScreenToWorldPoint(newposition);
	}

	private void OnGlowAnimFinished(TubeEvent ev)
	{
	}
	
	/// <summary>
	/// Input opens here, but Update still returns until buildstep reaches -1. The three choices
	/// enter and then loop a hover clip.
	/// </summary>
	void OnIntroDone(TubeEvent ev)
	{
		isInpuAllowed = true;
		sndTractorLoop.Stop();
		
		print("  OnIntroDone ");
		hintPF.Begin();
		
		for(int i=0;i<3;i++){
			FlashMovieClip buItem = buildItemList[i];
			buItem.clearAnimQueue();
			buItem.stop();
			buItem.play("enter", false, false);
			buItem.playQueued("hover", true, false);
			// Holders show frames 0 to 2 for the bottom choices.
			buildItemVariationHolderList[i].gotoAndStop(i);
		}
		
		isBuilding = true;
		buildstep = 0;
	}

	/// <summary>
	/// Called when the top build is placed. If permanent music carried over, it is stopped and
	/// cleared, and this scene's music takes over.
	/// </summary>
	void startCraneMode(){
		isInpuAllowed = true;
		
		if (Main.main.GetPermanentMusicObject() != null)
		{
			Main.main.GetPermanentMusicObject().Stop();
			Main.main.SetPermanentMusicObject(null);
			
			sndMusic.Play();
			Main.sndCurrentMusic = sndMusic;
		}
		
		// The crane sound starts silent and keeps playing. Update drives its volume from
		// craneVolume.
		sndCraneDown.volume = 0.0f;
		sndCraneDown.Play();
		
		CraneHintable.IsActive = true;
		hintPF.Reset();
		mcBoys.play("FarmerDrop", false, false);
	}

	/// <summary>
	/// Called from Update once the hook reaches frame 59. The boys throw the bale, with delivery
	/// counted at frame 54 of their clip, and the crane goes back to CRANE_EMPTY for the next bale.
	/// </summary>
	void OnCraneAnimUpFinished(TubeEvent te)
	{
		Debug.Log("Anim up done, start boys");
		mcBoys.play("throw", false, false);
		mcBoys.addFrameCallback(54, OnBoysAnimBaleDelivered);
		areBoysWorking = true;
		areBoysCarryingBale = true;
		currentState = CraneState.CRANE_EMPTY;
		nextState = CraneState.CRANE_EMPTY;
		sndThrowHay.PlayDelayed(0.9f);
		sndHookHay.Play();
		mcCrane.play("idle", false, false);
		
		continueTimer = 0.0f;
		hintPF.Reset();
	}

	void OnBoysAnimBaleDelivered(TubeEvent te)
	{
		// This runs from both the frame-54 callback and the end-of-clip check in Update. The flag
		// makes sure one throw adds only one bale.
		if (areBoysCarryingBale)
		{
			Debug.Log("Boys working, bale delivered");
			numHayBalesCollected++;
			mcStackUp.play(string.Empty + numHayBalesCollected, false, false);
			areBoysCarryingBale = false;
			
			continueTimer = 0.0f; //Don't go to tractor since crane has hay
		}
	}

	/// <summary>
	/// A bale dropped before reaching the horse has been tweened back. Here it is returned to the
	/// pile count, and grabbing is unblocked.
	/// </summary>
	void OnTweenComplete()
	{
		Debug.Log("TWEEN");
		numHayBalesRemaining++;
		mcStackDown.play(string.Empty + numHayBalesRemaining, false, false);
		mcHorseBale.gameObject.SetActive(false);
		isTweening = false;
	}

	/// <summary>
	/// Maps the three build buttons to indices 0 to 2. The seed button does nothing, and other
	/// names are only logged.
	/// </summary>
	void ButtonEvents(string callname)
	{
		print ("Crane   ButtonEvents......callname: " + callname);
		if(callname == "mc_buildItem_01_up"){
			selectBuildItem(0);
		} else if(callname == "mc_buildItem_02_up"){
			selectBuildItem(1);
		} else if(callname == "mc_buildItem_03_up"){
			selectBuildItem(2);
		} else if(callname == "mc_plantSeedBtn"){
		} else {
			print (" ERROR!!  topGui.TouchAnimation()  unhandled callerName: " + callname);
		}
	}


/////////   Build/////////
	private void selectBuildItem (int _idx){
		// The choice is ignored unless choices are currently shown. The picked item's component is
		// disabled while the others play their exit clip.
		if(isBuilding){
			for (int i=0; i<3;i++) {
				FlashMovieClip buItem = buildItemList[i];
				
				if(_idx == i){
					buItem.enabled = false;
				} else {
					buItem.play("exit", false, false);
				}
			}
			
			isBuilding = false;
			
			// Step 0 places the bottom and then offers tops. Step 1 places the top, sets -1, which
			// opens the crane phase in Update, and turns off the first item's hint.
			if(buildstep == 0){
				mcAnim.play("buildButtom", false, false);
				mcBarnBottom.gotoAndStop(_idx);
				mcBarnBottomOl.gotoAndStop(_idx);
		
				StartCoroutine("placeBottomBuild");

				buildstep = 1;
				hintPF.Reset();
				
			} else if(buildstep == 1){
				
				mcAnim.play("buildTop", false, false);
				mcBarnTop.gotoAndStop(_idx);
				mcBarnTopOl.gotoAndStop(_idx);

				StartCoroutine("placeTopBuild");
				
				buildstep = -1;
				buildItemList[0].GetComponent<Hintable>().IsActive = false;
			}

		}
	}

	/// <summary>
	/// Waits one frame and 0.8 s, then brings the choices back showing the top variants.
	/// </summary>
	IEnumerator placeBottomBuild(){
		yield return null;
		
		yield return new WaitForSeconds(0.80f);
		for(int i=0;i<3;i++){
			FlashMovieClip buItem = buildItemList[i];
			
			buItem.enabled = true;
			buItem.clearAnimQueue();
			buItem.play("enter", false, false);
			buItem.playQueued("hover", true, false);
			// Top variants use holder frames 3 to 5.
			buildItemVariationHolderList[i].gotoAndStop(3+i);
		}
		
		isBuilding = true;
	}
	
	/// <summary>
	/// After the same delay it hides the choices and starts the crane phase.
	/// </summary>
	IEnumerator placeTopBuild(){
		yield return null;
		
		yield return new WaitForSeconds(0.80f);
		
		for(int i=0;i<3;i++){
			FlashMovieClip buItem = buildItemList[i];
			
			buItem.enabled = false;
			buItem.clearAnimQueue();
		}
		
		isBuilding = false;
		
		startCraneMode();
	}
	
	public List<FlashMovieClip> buildItemList;
	public List<FlashMovieClip> buildItemVariationHolderList;
	private bool isBuilding = false;
	private int buildstep = 0; // 0=bottom, 1=top, -1=crane
	
	public FlashMovieClip mcBarnTop;
	public FlashMovieClip mcBarnTopOl;
	public FlashMovieClip mcBarnBottom;
	public FlashMovieClip mcBarnBottomOl;
	
	private bool isInpuAllowed = false;

	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Main.main.JumpToScene("scene_040_PickupHay", null);
		}
			
			if(!isInpuAllowed){
				return;
			}
			
			// Nothing below runs until both barn parts are placed.
			if(isBuilding || buildstep>-1){ return; }
		
		if (craneVolume > 0.0f) {
			craneVolume -= Time.deltaTime * 4.0f;
			if (craneVolume < 0.0f) {
				craneVolume = 0.0f;
			}
			sndCraneDown.volume = craneVolume;
		}
				
		// While no bale has been collected and the hook is in its upper half (frame under 15), 10
		// idle seconds let it slide up one frame every 0.05 s. At frame 0 the click flags clear.
		// The pile flag clears only if the horse has not eaten.
		if (numHayBalesCollected == 0 && mcCrane.curFrame < 15 && glowTimer > 0.0f)
		{
			glowTimer -= Time.deltaTime;
			if (glowTimer <= 0.0f)
			{
				if (mcCrane.curFrame >= 1)
				{
					mcCrane.gotoAndStop((int)(mcCrane.curFrame - 1));
					UpdateColliderFromCraneFrame(mcCrane.curFrame);
					glowTimer = 0.05f;
				}
				else
				{
					hasClickedCrane = false;
					if (numHayBalesFedToHorse == 0)
					{
						hasClickedPile = false;
					}
				}
			}
		}

		Vector3 screenPosition = Input.mousePosition;
		
		if (isDragging)
		{
			screenPosition = dragTouch.GetPoint();
		}
		
		// The collider follows this clamped y, so it stays between the hook limits even when the
		// pointer leaves them.
		Vector3 clampedScreenPosition = screenPosition;
		clampedScreenPosition.y = Math.Min(Math.Max(clampedScreenPosition.y, posHookDown), posHookUp);
		
		if (currentState != nextState)
		{
			switch(nextState)
			{
			case CraneState.CRANE_EMPTY:
					break;
			// The hook follows the pointer down. Reaching frame 28 settles the state at
			// CRANE_DOWN, takes one bale off the pile and starts the upward move with the same
			// drag.
			case CraneState.CRANE_DOWN:
					if (isDragging)
					{
						craneVolume = 1.0f;
						int frame = GetCraneFrameMovingDownFromScreenY(screenPosition.y);
						mcCrane.gotoAndStop(frame);
						if (frame == lastCraneFrameMovingDown)
						{
							Debug.Log("done1");
							currentState = nextState;
							numHayBalesRemaining--;
							mcStackDown.play(string.Empty + numHayBalesRemaining, false, false);
							nextState = CraneState.CRANE_HAY_UP;
							sndHookHay.Play();
						}
						
						Vector3 newPositionCollider = colliderHook.position;						
						newPositionCollider.y = Camera.main.ScreenToWorldPoint(clampedScreenPosition).y;
						colliderHook.position = newPositionCollider;
					}
					break;
			case CraneState.CRANE_HAY_UP_END:
					break;
			// The hook follows the pointer up. From frame 47 on, and only once the boys are idle,
			// frame 59 finishes the lift. Releasing earlier than 59 lets the clip play on from the
			// current frame.
			case CraneState.CRANE_HAY_UP:
					if (isDragging)
					{
						craneVolume = 1.0f;
						int frame = GetCraneFrameMovingUpFromScreenY(screenPosition.y);
						mcCrane.gotoAndStop(frame);
						
						Vector3 newPositionCollider = colliderHook.position;						
						newPositionCollider.y = Camera.main.ScreenToWorldPoint(clampedScreenPosition).y;
						colliderHook.position = newPositionCollider;
					}
					if (mcCrane.curFrame >= 47 && !areBoysWorking)
					{
						if (mcCrane.curFrame >= lastCraneFrameMovingUp)
						{
							Debug.Log("done2");
							currentState = nextState;
							nextState = CraneState.CRANE_HAY_UP_END;
							isDragging = false;
							mcCrane.play("idle", false, false);
							OnCraneAnimUpFinished(null);
						}
						else if (!isDragging && !mcCrane.isPlaying)
						{
							mcCrane.play((int)(mcCrane.curFrame));
						}
					}
					break;
			// The bale is drawn 50 units left of and above the pointer, at depth -100 so it sits
			// in front.
			case CraneState.FEED_HORSE:
					Vector3 newPositionBale = Camera.main.ScreenToWorldPoint(screenPosition);
					newPositionBale.x -= 50;
					newPositionBale.y += 50;
					newPositionBale.z = -100;
					mcHorseBale.transform.position = newPositionBale;
					mcHorseBale.gameObject.SetActive(true);
					newPositionBale.z = pivotBalePos.position.z;
					// The distance is measured at the pivot's depth, so only x and y count. Within
					// 100 units the horse eats if it is not already eating, and the drag ends.
					if ((pivotBalePos.position - newPositionBale).magnitude < 100)
					{
						if (!isHorseEating)
						{
							numHayBalesFedToHorse++;
							// With a maximum of 2, the first bale plays the single eat clip and
							// the second plays the looping one.
							if (numHayBalesFedToHorse < maxHorseBales)
							{
								mcHorse.play("horse_eat", false, false);
							}
							else
							{
								mcHorse.play("horse_eat_2", true, false);
							}
							isHorseEating = true;
							horseEatTimer = 0.0f;
							mcHorseBale.gameObject.SetActive(false);
							nextState = currentState;
							isDragging = false;
							dragTouch = null;
						}
					}
					break;
			}
		}
		
		// Letting go of a bale before the horse takes it sends it back to the pile in 0.1 s.
		// OnTweenComplete restores the count.
		if (isDragging && dragTouch.GetUp())
		{
			isDragging = false;
			dragTouch = null;
			if (nextState == CraneState.FEED_HORSE)
			{
				isTweening = true;
				iTween.MoveTo(mcHorseBale.gameObject, iTween.Hash("position", pivotPilePos.position, "time", 0.1f, "easetype", iTween.EaseType.linear, "onComplete", "OnTweenComplete", "onCompleteTarget", gameObject));
				nextState = currentState;
			}
		}
		
		// New grabs are checked only when nothing is dragged and a bale can still be moved, either
		// one on the pile or one hanging on the down hook.
		if (!isDragging && (numHayBalesRemaining > 0 || currentState == CraneState.CRANE_DOWN))
		{
			if (!isTweening)
			{
				bool stackClicked = false;
				bool startMovement = false;
				int numTouches = Utils.GetNumInputPoints();
				for (int i = 0; i < numTouches; i++)
				{
					if (Utils.GetInputPointDown(i))
					{
						Vector2 touch_position = Utils.GetInputPoint(i);
						Debug.Log("fire");
						Ray r = Camera.main.ScreenPointToRay(touch_position);
						RaycastHit hit_info;
						if (Physics.Raycast(r, out hit_info))
						{
							Debug.Log("hit");
							// Any collider other than the one named HayStackCollider counts as a
							// crane click.
							stackClicked = hit_info.collider.gameObject.name == "HayStackCollider";
							if (stackClicked)
							{
								glowTimer = 10.0f;
								hasClickedPile = true;
								if (numHayBalesRemaining > 0)
								{
									startMovement = true;
									isDragging = true;
									dragTouch = Utils.GetTouch(i);
								}
								sndHookHay.Play();
								hintPF.Reset();
							}
							else
							{
								hasClickedCrane = true;
								glowTimer = 10.0f;
								hasClickedPile = true;
								startMovement = true;
								isDragging = true;
								dragTouch = Utils.GetTouch(i);
								hintPF.Reset();
							}
						}
					}
				}
				
				// In CRANE_EMPTY, the pile starts a horse feed and the crane starts lowering. In
				// CRANE_DOWN, the pile still feeds the horse and the crane starts lifting the
				// hooked bale.
				if (startMovement)
				{
					switch(currentState)
					{
					case CraneState.CRANE_EMPTY:
						if (stackClicked)
						{
							if (numHayBalesRemaining > 0)
							{
								numHayBalesRemaining--;
								mcStackDown.play(string.Empty + numHayBalesRemaining, false, false);
								nextState = CraneState.FEED_HORSE;
								continueTimer = 0.0f;
							}
						}
						else
						{
							nextState = CraneState.CRANE_DOWN;
							continueTimer = 0.0f;
						}
						break;
					case CraneState.CRANE_DOWN:
						if (stackClicked)
						{
							if (numHayBalesRemaining > 0)
							{
								numHayBalesRemaining--;
								mcStackDown.play(string.Empty + numHayBalesRemaining, false, false);
								nextState = CraneState.FEED_HORSE;
							}
							else
							{
								isDragging = false;
							}
						}
						else
						{
							nextState = CraneState.CRANE_HAY_UP;
							continueTimer = 0.0f;
						}
						break;
					}
				}
			}
		}
		
		// Once the boys' clip stops, any bale they still carry is counted, and the scene may end.
		if (areBoysWorking)
		{
			if (!mcBoys.isPlaying)
			{
				if (areBoysCarryingBale)
				{
					OnBoysAnimBaleDelivered(null);
				}
				Debug.Log("Boys done");
				areBoysWorking = false;
				areBoysCarryingBale = false;
				mcBoys.play("idle", false, false);
			
				if (numHayBalesCollected + numHayBalesFedToHorse >= numTotalHayBales)
				{
					Main.main.SetPermanentMusicObject(sndMusic);
					Main.main.JumpToScene("scene_060_TractorTransport", null);
					hintPF.Stop();
				}
			}
		}
		
		// An empty pile leaves after 5 s. The timer waits while a bale is on the hook or dragged to
		// the horse, and crane actions reset it.
		if (numHayBalesRemaining == 0 && currentState == CraneState.CRANE_EMPTY && nextState == CraneState.CRANE_EMPTY)
		{
			continueTimer += Time.deltaTime;
			if (continueTimer > 5.0f)
			{
				Main.main.SetPermanentMusicObject(sndMusic);
				Main.main.JumpToScene("scene_060_TractorTransport", null);
				hintPF.Stop();
			}
		}
		
		if (isHorseEating)
		{
			horseEatTimer += Time.deltaTime;
			// After the second bale, 1.5 s of eating is enough to leave when all bales are
			// accounted for. Otherwise the scene waits for the eat clip to stop.
			if ((numHayBalesFedToHorse == maxHorseBales) && (horseEatTimer > 1.5f) && (numHayBalesCollected + numHayBalesFedToHorse >= numTotalHayBales))
			{
				Main.main.SetPermanentMusicObject(sndMusic);
				Main.main.JumpToScene("scene_060_TractorTransport", null);
				hintPF.Stop();
			}
			if (!mcHorse.isPlaying)
			{
				mcHorse.play("horse_idle", true, false);
				isHorseEating = false;
				if (numHayBalesCollected + numHayBalesFedToHorse >= numTotalHayBales)
				{
					Main.main.SetPermanentMusicObject(sndMusic);
					Main.main.JumpToScene("scene_060_TractorTransport", null);
					hintPF.Stop();
				}
			}
		}
	}
}
