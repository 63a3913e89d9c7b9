/*
 * Runs the title screen: Start plays the splash and an intro, held for 1.5 seconds on the first
 * playthrough, and the intro's finish callback loops the idle, shows cross-promotion and brings in
 * the TV button. Update turns a touch-down on the play button, then that touch's release, into the
 * outro, whose finish callback jumps to the boat-building scene with the music. A tap on the TV
 * button runs GotoCinema. While cross-promotion is active, input is ignored and the TV button is
 * sent out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Splash : MonoBehaviour
{
    public FlashMovieClip mcAnim;
    public FlashMovieClip mcSplashAnim;

    public FlashMovieClip mcPlay;
    public AudioSource sndMusic;

    /// <summary>
    /// The touch that pressed the play button; Update waits for its release, and it is null while
    /// no press is pending.
    /// </summary>
    Utils.UtilTouch clickTouch;

    bool isButtonDown;
    /// <summary>
    /// Set once the play button is released, so Update ignores all later input and the outro cannot
    /// start twice.
    /// </summary>
    bool isClickedDone;
    bool isCrossPromotionStarted;

    public FlashMovieClip TVButton;
    public FlashMovieClip TVButtonHolder;

    void Start()
    {

        if (Main.main == null)
        {
            Application.LoadLevelAdditive("scene_000_SplashLoader");
            Main.currentScene = "Scene_010_Splash";
            if (Main.main) Main.main.mcSceneSelectButton.gameObject.SetActive(false);
        }
        clickTouch = null;

        mcAnim.play("splash");
        // Zero playthroughs means a first run: SplashDelay holds the first frame of the first-time
        // intro before playing it.
        if (Main.num_playthroughs == 0)
        {
            StartCoroutine("SplashDelay");
        }
        else
        {
            mcSplashAnim.play("enter");
            mcSplashAnim.addAnimationFinishCallback("enter", OnIntroDone);
        }

        isButtonDown = false;
        isClickedDone = false;

        sndMusic.Play();
        Main.sndCurrentMusic = sndMusic;

        CapeAnalytics.StartSession("YOUR_CAPE_ANALYTICS_KEY");
        if (CrossPromotionController.Instance)
        {
            CrossPromotionController.Instance.OnCrossPromoActivated += HandleOnCrossPromoActivated;
        }
        CapeAnalytics.LogEvent("Scene_010_Splash");
        
        if (Main.main) Main.main.mcSceneSelectButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Instance is static, so the handler added in Start is removed here; otherwise the event would
    /// still reference this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (CrossPromotionController.Instance)
        {
            CrossPromotionController.Instance.OnCrossPromoActivated -= HandleOnCrossPromoActivated;
        }
    }

    IEnumerator SplashDelay()
    {
        mcSplashAnim.gotoAndStop("enter_first");
        yield return new WaitForSeconds(1.5f);
        mcSplashAnim.play("enter_first");
        mcSplashAnim.addAnimationFinishCallback("enter_first", OnIntroDone);
    }

    void OnIntroDone(TubeEvent ev)
    {
        mcSplashAnim.play("idle",true);
        if (CrossPromotionController.Instance)
        {
            CrossPromotionController.Instance.Show();
        }
        TVButtonHolder.play("enter");
        // Queued, so idle starts only after enter has finished.
        TVButtonHolder.playQueued("idle");
    }

    void OnOutroDone(TubeEvent ev)
    {
        Main.main.JumpToScene("scene_020_BuildBoat", sndMusic);
    }

    private void HandleOnCrossPromoActivated(bool activated)
    {
        // Cross-promotion opening sends the TV button out; closing it brings the button back and
        // queues its idle.
        if(activated)
        {
            TVButtonHolder.play("exit");
        }
        else
        {
            TVButtonHolder.play("enter");
            TVButtonHolder.playQueued("idle");
        }
    }

    IEnumerator GotoCinema()
    {
        TVButton.play("touch");
        // Each wait yields one frame at a time until the clip stops, so release plays only after
        // touch ends and the scene changes only after release.
        while (TVButton.isPlaying)
        {
            yield return null;
        }
        TVButton.play("release");
        TVButtonHolder.play("exit");
        while (TVButton.isPlaying)
        {
            yield return null;
        }
        Main.main.JumpToScene("CinemaScene");
        if (CrossPromotionController.Instance)
        {
            CrossPromotionController.Instance.Hide();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The scene-select button is forced off every frame, not only in Start.
        if (Main.main) Main.main.mcSceneSelectButton.gameObject.SetActive(false);
        if (CrossPromotionController.Instance && CrossPromotionController.Instance.IsActive)
        {
            return;
        }
        if (isClickedDone) return;

        int numTouches = Utils.GetNumInputPoints();
        for (int i = 0; i < numTouches; i++)
        {
            if (Utils.GetInputPointDown(i))
            {

                Vector2 touchPos = Utils.GetInputPoint(i);

                Ray ray = Camera.main.ScreenPointToRay(touchPos);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit))
                {
                    FlashMovieClip mcClick = hit.collider.gameObject.GetComponent<FlashMovieClip>();
                    // Only the nearest collider hit along the ray is compared with the two
                    // buttons.
                    if (mcClick == mcPlay)
                    {
                        mcPlay.play("down");
                        isButtonDown = true;
                        clickTouch = Utils.GetTouch(i);
                    }
                    else if (mcClick == TVButton)
                    {
                        StartCoroutine(GotoCinema());
                    }
                }


            }
        }
        // The release counts wherever the finger lifts; only the touch-down was tested against the
        // button.
        if (clickTouch != null && clickTouch.GetUp())
        {
            mcPlay.play("up");
            isButtonDown = false;
            isClickedDone = true;
            mcSplashAnim.play("end");
            mcSplashAnim.addAnimationFinishCallback("end", OnOutroDone);
            if (CrossPromotionController.Instance) CrossPromotionController.Instance.Hide();
            TVButtonHolder.play("exit");
            
            clickTouch = null;
        }
    }
}
