/*
 * Runs the hay-loading scene. An intro cutscene uses frame callbacks to crossfade at frame 310 and
 * switch gameplay objects on at frame 319, and then "gameplay" starts along with the hints. The
 * player drags bales named "bale": a quick tap sends one off with its "click" animation, dropping
 * it near pivotTarget delivers it at once, and any other release tweens it back. Each delivered
 * bale advances mcAnim to the sequence named after the count. The seventh starts the outro, which
 * on finishing jumps to scene_050_Crane with this music.
 */
using System;
using UnityEngine;

public class PickupHay : MonoBehaviour
{
    public FlashMovieClip mcAnim;
    public FlashMovieClip mcBoatLand;
    public FlashMovieClip mcBoat;
    public GameObject[] objDisableDuringCutScene;
    public GameObject[] objDisableDuringOutro;

    public Transform pivotTarget;
    public FlashMovieClip mcBgAnimated;

    public FlashMovieClip mcFader;

    public AudioSource sndMusic;
    public AudioSource sndHayFly;
    public AudioSource sndHayLand;

    public Hint hintPF;

    /// <summary>
    /// numBalesCollected drives progress and completion; numBalesRemaining is only decremented.
    /// </summary>
    int numBalesCollected;
    int numBalesRemaining;

    /// <summary>
    /// The drag state mcCurrentBale, dragTimer, clickPos, balePos and dragTouch is valid only while
    /// isDragging is true.
    /// </summary>
    FlashMovieClip mcCurrentBale;
    float dragTimer;
    Vector3 clickPos;
    Vector3 balePos;
    bool isTweening;
    bool isDragging;
    Utils.UtilTouch dragTouch;


    // Use this for initialization
    void Start()
    {

        // When this scene is started without the loader, the loader scene is loaded additively and
        // this scene's name is recorded in Main.currentScene.
        if (Main.main == null)
        {
            Application.LoadLevelAdditive("scene_000_SplashLoader");
            Main.currentScene = "Scene_040_PickupHay";
        }

        CapeAnalytics.LogEvent("Scene_040_PickupHay");
        // Stores 1 under this scene's key and saves at once.
        PlayerPrefs.SetInt("scene_040_PickupHay", 1);
        PlayerPrefs.Save();

        if (mcFader) mcFader.play("fade_in");

        mcAnim.play("intro_cut");
        mcAnim.addAnimationFinishCallback("intro_cut", OnIntroAnimFinished);
        // Frame 310 starts the crossfade, and frame 319 shows the gameplay objects before the
        // intro sequence ends.
        mcAnim.addFrameCallback(310, OnStartCrossFade);
        mcAnim.addFrameCallback(319, OnGameplaySceneFadeIn);
        mcBoatLand.play(0);

        foreach (GameObject obj in objDisableDuringCutScene)
        {
            obj.SetActive(false);
        }

        if (mcBgAnimated) mcBgAnimated.gameObject.SetActive(false);

        numBalesCollected = 0;
        numBalesRemaining = 7;
        isTweening = false;
        isDragging = false;
        dragTouch = null;

        // Frames are picked as boatType + 1, so boatType 0 stops on frame 1.
        mcBoat.gotoAndStop(Main.boatType + 1);

        sndMusic.Play();
        Main.sndCurrentMusic = sndMusic;
    }

    void OnStartCrossFade(TubeEvent te)
    {
        if (mcFader)
        {
            mcFader.play("crossfade");
        }
    }

    void OnGameplaySceneFadeIn(TubeEvent te)
    {
        foreach (GameObject obj in objDisableDuringCutScene)
        {
            obj.SetActive(true);
        }
        mcBoatLand.gameObject.SetActive(false);
        if (mcBgAnimated)
        {
            mcBgAnimated.gameObject.SetActive(true);
            mcBgAnimated.play(0);
            mcBgAnimated.loop = true;
        }
    }

    void OnIntroAnimFinished(TubeEvent te)
    {
        // Only the first entry is checked. If the frame-319 callback has not shown the gameplay
        // objects, they are shown here so gameplay never starts hidden.
        if (!objDisableDuringCutScene[0].gameObject.activeSelf)
        {
            OnGameplaySceneFadeIn(null);
        }

        mcAnim.play("gameplay");
        print(" --------------------   BEGIN HINTS!!!! ----------------------------");
        hintPF.Begin();
    }

    void OnOutroAnimFinished(TubeEvent te)
    {
        Main.main.SetPermanentMusicObject(sndMusic);
        Main.main.JumpToScene("scene_050_Crane");
        
    }

    void OnBaleAnimFinished(TubeEvent te)
    {
        numBalesCollected++;

        // The count becomes a sequence name: after the third bale, mcAnim stops on "3".
        mcAnim.gotoAndStop("" + numBalesCollected);
        sndHayFly.Stop();
        sndHayLand.Play();

        // The seventh bale ends gameplay. Hints stop and the outro objects are hidden while
        // "gameplay_done" plays.
        if (numBalesCollected == 7)
        {
            mcAnim.play("gameplay_done");
            mcAnim.addAnimationFinishCallback("gameplay_done", OnOutroAnimFinished);
            hintPF.Stop();
            foreach (GameObject obj in objDisableDuringOutro)
            {
                obj.SetActive(false);
            }
        }
    }

    void OnTweenComplete()
    {
        Debug.Log("TWEEN DONE");
        isTweening = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Escape goes back to the sail-boat scene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Main.main.JumpToScene("scene_030_SailBoat");
        }

        Vector3 pos = new Vector3(0, 0, 0);
        if (isDragging)
        {
            // The touch is turned into a world point on z 0, matching clickPos, so the two can be
            // compared.
            pos = Camera.main.ScreenToWorldPoint(dragTouch.GetPoint());
            pos.z = 0;
        }

        if (isDragging)
        {
            dragTimer += Time.deltaTime;
            // The bale keeps the offset it had from the touch when grabbed, lifted 100 toward
            // negative z. For example, grabbed at clickPos (100, 50) with the bale at (120, 60), a
            // touch at (200, 50) puts the bale at (220, 60).
            mcCurrentBale.transform.position = pos - clickPos + balePos + new Vector3(0, 0, -100);

            // Dragging within 50 units of pivotTarget delivers the bale at once: it is hidden and
            // counted without the "click" animation.
            if((pivotTarget.position - pos).magnitude < 50)
            {
                numBalesRemaining--;

                mcCurrentBale.gameObject.SetActive(false);
                isDragging = false;
                dragTouch = null;
                mcCurrentBale = null;
                OnBaleAnimFinished(null);

            }

            // isDragging is checked again because a delivery just above ends the drag and clears
            // dragTouch.
            if (isDragging && dragTouch.GetUp())
            {
                // A tap is a release within 0.5 s and within 50 units of the grab point. The bale
                // plays "click" and is counted when it ends, and its collider is switched off so
                // it cannot be grabbed again.
                if (dragTimer < 0.5f && (clickPos-pos).magnitude < 50)
                {
                    numBalesRemaining--;

                    mcCurrentBale.play("click");
                    mcCurrentBale.addAnimationFinishCallback("click", OnBaleAnimFinished);
                    mcCurrentBale.GetComponent<BoxCollider>().enabled = false;
                    mcCurrentBale.GetComponent<Hintable>().IsActive = false;
                    hintPF.Reset();
                    sndHayFly.Play();
                    
                }
                else
                {
                    // Any other release glides the bale back to where it was grabbed over 0.25 s.
                    // iTween calls OnTweenComplete by name on this object, which clears
                    // isTweening.
                    iTween.MoveTo(mcCurrentBale.gameObject, iTween.Hash("position", balePos, "time", 0.25f, "easetype", iTween.EaseType.easeOutExpo, "onComplete", "OnTweenComplete", "onCompleteTarget", gameObject));
                    isTweening = true;
                    mcCurrentBale.GetComponent<Hintable>().IsActive = true;
                }

                mcCurrentBale = null;
                isDragging = false;
            }
        }


        // New grabs are looked for only when no bale is being dragged or tweened back.
        if (!isTweening && !isDragging)
        {
            int numTouches = Utils.GetNumInputPoints();
            for (int i = 0; i < numTouches; i++)
            {
                if (Utils.GetInputPointDown(i))
                {

                    Vector2 touchPos = Utils.GetInputPoint(i);

                    Ray ray = Camera.main.ScreenPointToRay(touchPos);
                    RaycastHit hitVO;
                    if (Physics.Raycast(ray, out hitVO))
                    {
                        FlashMovieClip mc = hitVO.collider.gameObject.GetComponent<FlashMovieClip>();
                        // Only the nearest hit object is considered, and it is grabbed only if its
                        // name contains "bale".
                        if (mc.gameObject.name.Contains("bale"))
                        {

                            isDragging = true;
                            dragTouch = Utils.GetTouch(i);
                            mcCurrentBale = mc;
                            mc.putOnTop();
                            dragTimer = 0;
                            clickPos = Camera.main.ScreenToWorldPoint(touchPos);
                            clickPos.z = 0;
                            balePos = mc.transform.position;
                            // The grabbed bale stops being hinted and the hint timer restarts.
                            mcCurrentBale.GetComponent<Hintable>().IsActive = false;
                            hintPF.Reset();
                        }
                    }

                }
            }
        }


    }

}
