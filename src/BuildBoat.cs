/*
 * Runs a two-round boat building scene. After the intro cut-scene the front blocks enter and
 * float, and the player taps one; then the back blocks enter and the player taps one of those.
 * Update raycasts taps against the current round's blocks, and DoClickAnim records the tapped
 * index and hides the other block. OnClickAnimComplete then either starts the back round or
 * combines both choices into Main.boatType and jumps to the sailing scene. While mcCurrentBlock is
 * set, taps are ignored and finished entry animations do not start floating.
 */
using UnityEngine;
using System.Linq;

public class BuildBoat : MonoBehaviour
{
	public FlashMovieClip mcAnim;
	public FlashMovieClip mcBoat;
	public FlashMovieClip[] mcBackBlocks;
	public FlashMovieClip[] mcFrontBlocks;
	
	public Transform[] pivotTargets;
	
	public AudioSource sndMusic;
	public AudioSource sndAmbience;
	public AudioSource sndClick;
	public Hint hintPF;
	
	/// <summary>
	/// Chosen block index per round, with slot 0 for the front round and slot 1 for the back round;
	/// -1 means nothing is chosen yet.
	/// </summary>
	private int[] bestSnapIdx = new int[2];
	
	// internal
	private FlashMovieClip mcCurrentBlock;
	private bool isDragging;
	private float dragTimer;
	private int round;
	private Vector3 clickPos;
	private Vector3 clipPosOrig;
	private float sndTargetVolume;
	private float sndTimer;
	
	void Start()
	{
		// special handling
		if (Main.main == null)
		{
			// When the scene is opened without Main, the splash loader is loaded on top and this
			// scene is recorded as the current one.
			Application.LoadLevelAdditive("scene_000_SplashLoader");
			Main.currentScene = "Scene_020_BuildBoat";
		}
		
		// log
		CapeAnalytics.LogEvent("Scene_020_BuildBoat");
		
		// Stores a flag of 1 under this scene's key and writes preferences immediately.
		PlayerPrefs.SetInt("scene_020_BuildBoat", 1);
		PlayerPrefs.Save();
		
		mcAnim.play("intro_cut", false, false);
		mcAnim.addAnimationFinishCallback("intro_cut", OnIntroAnimComplete);
		
		foreach (FlashMovieClip fmc in mcBackBlocks)
			fmc.gameObject.SetActive(false);
		foreach (FlashMovieClip fmc in mcFrontBlocks)
			fmc.gameObject.SetActive(false);
		
		isDragging = false;
		round = 0;
				
		sndMusic.PlayDelayed(0.25f);
		Main.sndCurrentMusic = sndMusic;
	}
	
	void OnIntroAnimComplete(TubeEvent te)
	{
		Debug.Log("Intro cut-scene done, enter front blocks...");
		foreach (FlashMovieClip fmc in mcFrontBlocks)
		{
			fmc.gameObject.SetActive(true);
			fmc.play("enter", false, false);
			fmc.addAnimationFinishCallback("enter", OnEnterAnimComplete);
			
			round = 0;
			bestSnapIdx[0] = -1; //this lets us know there is no solution for this round
		}
		
		mcCurrentBlock = null;
		
		sndAmbience.Play();
		hintPF.Begin();
	}
	
	void OnEnterAnimComplete(TubeEvent te)
	{
		// Skipped while a block is mid-click, so floating does not replace its click animation.
		if (mcCurrentBlock != null)
			return;
		
		if (round == 0)
		{
			foreach (FlashMovieClip fmc in mcFrontBlocks)
				fmc.play("float", true, false);
		}
		else
		{
			foreach (FlashMovieClip fmc in mcBackBlocks)
				fmc.play("float", true, false);
		}
	}
	
	void OnClickAnimComplete(TubeEvent te)
	{
		// The chosen block can no longer be hit by the raycast in Update.
		mcCurrentBlock.GetComponent<BoxCollider>().enabled = false;
		
		if (mcFrontBlocks.Contains(mcCurrentBlock))
		{
			Debug.Log("Front block done, enter back blocks...");
			foreach (FlashMovieClip fmc in mcBackBlocks)
			{
				fmc.gameObject.SetActive(true);
				fmc.play("enter", false, false);
				fmc.addAnimationFinishCallback("enter", OnEnterAnimComplete);
				
				round = 1;
				bestSnapIdx[1] = -1; //this lets us know there is no solution for this round
			}
		}
		else
		{
			Debug.Log("Back block done, boat ready to sail...");
			// Front index 1 and back index 0 give 1*2+0 = 2, so the four combinations map to boat
			// types 0 through 3.
			Main.boatType = bestSnapIdx[0] * 2 + bestSnapIdx[1];
			Main.main.JumpToScene("scene_030_SailBoat", sndMusic);
		}
		
		mcCurrentBlock = null;
	}
	
	void DoClickAnim(FlashMovieClip clip, bool play_anim)
	{
		bestSnapIdx[round] = -1;
		
		sndClick.Play();
		if (mcFrontBlocks.Contains(clip)) //click on front?
		{
			// Only the first two blocks of the array are checked: the tapped one gives its index,
			// and the other one is hidden.
			for (int i = 0; i < 2; i++)
			{
				FlashMovieClip fmc = mcFrontBlocks[i];
				if (fmc == clip)
				{
					bestSnapIdx[round] = i;
				}
				else
				{
					fmc.gameObject.SetActive(false);
				}
			}
			
			//deactivate hint
			mcFrontBlocks[0].GetComponent<Hintable>().IsActive = false;
		}
		else
		{
			for (int i = 0; i < 2; i++)
			{
				FlashMovieClip fmc = mcBackBlocks[i];
				if (fmc == clip)
				{
					bestSnapIdx[round] = i;
				}
				else
				{
					fmc.gameObject.SetActive(false);
				}
			}
			
			//deactivate hint
			mcBackBlocks[0].GetComponent<Hintable>().IsActive = false;
		}
		
		mcCurrentBlock = clip;
		if (play_anim)
		{
			clip.play("click", false, false);
			clip.addAnimationFinishCallback("click", OnClickAnimComplete);
		}
		else
		{
			OnClickAnimComplete(null);
		}
	}

	void Update()
	{
		// Escape, which is also the Android back button, returns to the splash scene.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Main.main.JumpToScene("scene_010_Splash", null);
		}
		
		if (!mcCurrentBlock) //currently not animating a block?
		{
			int num_input_points = Utils.GetNumInputPoints();
			for (int i = 0; i < num_input_points; i++)
			{
				if (Utils.GetInputPointDown(i))
				{
					// make a ray - either for the mouse or a finger
					Vector2 iPos = Utils.GetInputPoint(i);
					Ray ray = Camera.main.ScreenPointToRay(iPos);
					
					RaycastHit hit;
					  if (Physics.Raycast(ray, out hit))
						{
						Debug.Log(hit.collider.name + " is hit.");
						
						FlashMovieClip hit_fmc = hit.collider.gameObject.GetComponent<FlashMovieClip>();
						// Only blocks of the current round respond; a hit on anything else is
						// ignored.
						if ((round == 0 && mcFrontBlocks.Contains(hit_fmc)) || (round == 1 && mcBackBlocks.Contains(hit_fmc)))
						{
							DoClickAnim(hit_fmc, true);
							mcCurrentBlock = hit_fmc;
						}
					}
				}
			}
		}
	}
}
