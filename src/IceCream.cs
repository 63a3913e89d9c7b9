/*
 * Runs a scene where the player stacks scoops on a cone in a fixed order of positions. After the
 * intro, Update raycasts a touch to grab a scoop, drags it at depth -100, and snaps it when it
 * comes within 50 units of the next anchor. Releasing it anywhere else tweens it back to where it
 * was grabbed. When every scoop is placed, a one-second delay starts the outro. During the outro
 * the placed scoops follow the outro anchors in the order they were placed, and its end returns to
 * the splash scene.
 */
using UnityEngine;
using System.Linq;
using System;
using Graphesium;

public class IceCream : MonoBehaviour
{
	public FlashMovieClip mcAnim;
	public FlashMovieClip[] mcScoops;
	public FlashMovieClip[] mcGlows;
	public Transform[] mcAnchors;
	public Transform[] mcAnchorsOutro;
	public FlashMovieClip mcFader;
	public FlashMovieClip mcOutroRabbit;
	public AudioSource sndMusicIntro;
	public AudioSource sndMusicShare;
	public AudioSource sndMusicOutro;
	public AudioSource sndScoop;

	int numScoopsPlaced;
	/// <summary>
	/// Scoops in placement order, so the outro anchor i carries the i-th scoop placed.
	/// </summary>
	private FlashMovieClip[] mcScoopOrdered = new FlashMovieClip[4];
	public Hint hintPF;
	public Confetti confettiChild;

	private bool isDragging;
	private bool isSnapped;
	private bool hasClicked;
	private bool isOutro;
	private float glowTimer;
	private float tweenTimer;
	private float completeTimer;
	private FlashMovieClip clipGrabbed;
	private Vector3 origPosition;
	
	Utils.UtilTouch dragTouch;
	
	/// <summary>
	/// The first branch loads the splash loader when the scene is opened without a Main object.
	/// </summary>
	void Start ()
	{
		if (Main.main == null) {
			Application.LoadLevelAdditive("scene_000_SplashLoader");
			Main.currentScene = "Scene_090_IceCream";
		}

		CapeAnalytics.LogEvent ("Scene_090_IceCream");
		PlayerPrefs.SetInt ("scene_090_IceCream", 1);
		PlayerPrefs.Save ();
		
		mcAnim.play("intro_cut", false, false);
		mcAnim.addAnimationFinishCallback("intro_cut", OnIntroAnimDone);
		
		mcFader.gameObject.SetActive (false);
		
		numScoopsPlaced = 0;
		isDragging = false;
		clipGrabbed = null;
		hasClicked = false;
		isOutro = false;
		glowTimer = 100.0f;
		tweenTimer = 0.0f;
		completeTimer = 0.0f;
		
		sndMusicIntro.Play();
		Main.sndCurrentMusic = sndMusicIntro;
	}
	
	void OnIntroAnimDone(TubeEvent ev)
	{
		mcAnim.play("gameplay", true, false);
		glowTimer = 10.0f;
		sndMusicIntro.Stop();
		sndMusicShare.Play();
		Main.sndCurrentMusic = sndMusicShare;
		
		hintPF.Begin();
	}

	/// <summary>
	/// Glows restart their loop until the first grab. Entries of placed scoops are nulled and
	/// skipped.
	/// </summary>
	private void OnGlowAnimFinished(TubeEvent te)
	{
		if (!hasClicked)
		{
			foreach (FlashMovieClip mc in mcGlows)
			{
				if (mc) {
					mc.play("loop", true, false);
				}
			}
		}
	}
	
	private void OnOutroAnimFinished(TubeEvent te)
	{
		Main.num_playthroughs++;
		Main.main.JumpToScene("scene_010_Splash", sndMusicOutro);
	}
	
	private void OnOutroFadeOutBegin(TubeEvent te)
	{
		if (Main.main) {
			Main.main.mcSceneSelectButton.gameObject.SetActive(false);
		}
	}
	
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Main.main.JumpToScene("scene_080_OffloadGroceries", null);
		}
		
		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKey(KeyCode.Escape))
			{
				Application.LoadLevel("scene_080_OffloadGroceries");
			}
		}
		
		if (completeTimer > 0.0f)
		{
			completeTimer -= Time.deltaTime;
			if (completeTimer <= 0.0f)
			{
				mcAnim.play("gameplay_over", false, false);
				mcAnim.addAnimationFinishCallback("gameplay_over", OnOutroAnimFinished);
				// Frame 1383 of the outro hides the scene select button.
				mcAnim.addFrameCallback(1383, OnOutroFadeOutBegin);
				confettiChild.Reset();
				confettiChild.gameObject.SetActive(true);
				sndMusicShare.Stop();
				sndMusicOutro.Play();
				mcOutroRabbit.play(0);
				mcOutroRabbit.gameObject.SetActive(true);
				
				Main.sndCurrentMusic = sndMusicOutro;
				isOutro = true;
			}
		}
		
		// During the outro no input is read. Scoops are pinned each frame to the outro anchors,
		// with depth decreasing by 10 per index.
		if (isOutro)
		{
			if (mcAnim.isPlaying)
			{
				for (int i = 0; i < mcScoops.Count(); i++)
				{
					Vector3 newPosition = mcAnchorsOutro[i].transform.position;
					newPosition.z = -100 - i * 10;
					mcScoopOrdered[i].transform.position = newPosition;
					mcScoopOrdered[i].transform.rotation = mcAnchorsOutro[i].transform.rotation;
				}
			}
			return;
		}
		
		// After a failed drop, tweenTimer blocks new grabs for the 0.2 s the return tween takes.
		if (tweenTimer <= 0.0f)
		{
			int numTouches = Utils.GetNumInputPoints();
		    for (int i = 0; i < numTouches; i++)
		    {
				if (!isDragging && Utils.GetInputPointDown(i))
				{
					Vector2 touch_position = Utils.GetInputPoint(i);
					Ray r = Camera.main.ScreenPointToRay(touch_position);
					RaycastHit hit_info;
					if (Physics.Raycast(r, out hit_info))
					{
						isDragging = true;
						dragTouch = Utils.GetTouch(i);
						// Any collider hit is assumed to hold a FlashMovieClip and a Hintable.
						clipGrabbed = hit_info.collider.gameObject.GetComponent<FlashMovieClip>();
						clipGrabbed.gameObject.SetActive(true);
						origPosition = clipGrabbed.transform.position;
						hasClicked = true;
						sndScoop.Play();
						hintPF.Reset();
						clipGrabbed.GetComponent<Hintable>().IsActive = false;
					}
				}
			}
		}
		else
		{
			tweenTimer -= Time.deltaTime;
		}

		if (isDragging)
		{
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint(dragTouch.GetPoint());
			
			worldPosition.z = -100;
			clipGrabbed.gameObject.transform.position = worldPosition; 
			
			// Only the next free anchor is tested. For example, after two placements only
			// mcAnchors[2] can accept the scoop.
			Vector3 gridPosition = mcAnchors[numScoopsPlaced].position;
			gridPosition.z = worldPosition.z;
			
			float dist = (gridPosition - worldPosition).magnitude;
			if (dist < 50)
			{
				mcScoopOrdered[numScoopsPlaced] = clipGrabbed;
				numScoopsPlaced++;
				sndScoop.Play();
				
				// Each placed scoop gets depth -10 times the count, so later scoops sit in front.
				gridPosition.z = -10 * numScoopsPlaced;
				clipGrabbed.gameObject.transform.position = gridPosition;
				
				clipGrabbed.gameObject.transform.rotation = mcAnchors[numScoopsPlaced-1].rotation;
				clipGrabbed.GetComponent<SphereCollider>().enabled = false;
				isDragging = false;
				dragTouch = null;
				for (int i = 0; i < 4; i++) {
					if (mcScoops[i] == clipGrabbed) {
						mcGlows[i] = null;
					}
				}
				clipGrabbed = null;
				glowTimer = 10.0f;
				// The outro starts one second after the final scoop is placed.
				if (numScoopsPlaced == mcScoops.Count())
				{
					Debug.Log("DONE");
					completeTimer = 1.0f;
				}
			}
			
			if (isDragging && dragTouch.GetUp())
			{
				isDragging = false;
				dragTouch = null;
				iTween.MoveTo(clipGrabbed.gameObject,
					iTween.Hash("position", origPosition, "time", 0.2f, "easetype", iTween.EaseType.easeOutExpo));
				tweenTimer = 0.2f;
				clipGrabbed.GetComponent<Hintable>().IsActive = true;
				clipGrabbed = null;
				glowTimer = 10.0f;
				hintPF.Reset();
			}
		}
	}
}
