/*
 * Runs a side-scrolling tractor ride. Start plays the intro with the tractor, wagon and landscape
 * hidden, and the intro's finish callback reveals them, measures the gap between each pair of
 * landscape copies and enables input. Each Update then advances progress by time and boost,
 * scrolls the layer pairs at different speeds for parallax, spins the wheels to match, and leaves
 * for the next scene past 12000. Holding a press on the collider named mc_tractorside sets a boost
 * that releasing clears, swapping tractor clip and engine sound.
 */
using System;
using UnityEngine;

public class TractorTransport : MonoBehaviour {

    public FlashMovieClip mcAnim;

    public FlashMovieClip mcLandscapeFar;
    public FlashMovieClip mcLandscapeFarB;
    public FlashMovieClip mcFarB_BackSKU;
    public FlashMovieClip mcLandscapeMid;
    public FlashMovieClip mcLandscapeMidB;   
    public FlashMovieClip mcLandscapeNear;
    public FlashMovieClip mcLandscapeNearB;
    public FlashMovieClip mcLandscapeFront;
    public FlashMovieClip mcLandscapeFrontB;
    public FlashMovieClip mcLandscapeOverlay;
    public FlashMovieClip mcLandscapeOverlayB;

    public FlashMovieClip mcTractor;
    public FlashMovieClip mcWagon;

    public FlashMovieClip mcLandscapeRoot;
    public FlashMovieClip mcFader;

    public FlashMovieClip mcPlane;

    public Transform[] pivotWheels;

    public AudioSource sndMusic;
    public AudioSource sndTractorSlow;
    public AudioSource sndTractorFast;
    public AudioSource sndTractorStart;
    public AudioSource sndTractorStop;
    public AudioSource sndTractorJump;

    /// <summary>
    /// Radii per wheel in pivotWheels order, used to turn distance travelled into rotation.
    /// </summary>
    private float[] radiusWheels = new float[] {68.5f, 50, 50};

    /// <summary>
    /// Horizontal distance covered so far; at 160 units per second unboosted, the 12000 exit takes
    /// 75 seconds without boost.
    /// </summary>
    private float progress;
    private bool isButtonDown;
    private bool isInputAllowed;
    private float lastMousePos;

    private float distLandscapeFar;
    private float distLandscapeMid;
    private float distLandscapeNear;
    private float distLandscapeFront;
    private float distLandscapeOverlay;

    /// <summary>
    /// Touch that started the current press; GetUp and GetPoint follow it until release.
    /// </summary>
    private Utils.UtilTouch dragTouch;
    private float speed_boost;

    void Start() {
        if (Main.main == null) {
            // debug hack to start straight from scene
            
            Application.LoadLevelAdditive("scene_000_SplashLoader");
            Main.currentScene = "Scene_060_TractorTransport";
        }

        CapeAnalytics.LogEvent("Scene_060_TractorTransport");

        // Stores 1 under this scene's key each time the scene starts.
        PlayerPrefs.SetInt("scene_060_TractorTransport", 1);
        PlayerPrefs.Save();
        
        mcAnim.play("intro_cut",false,false);
        mcAnim.addAnimationFinishCallback("intro_cut",OnIntroAnimDone);
        
        mcTractor.gameObject.SetActive(false);
        mcWagon.gameObject.SetActive(false);
        mcLandscapeRoot.gameObject.SetActive(false);

        speed_boost = 0;

        dragTouch = null;
		isInputAllowed = false;
		
		mcPlane.play("flying_regular",true,false);
        
        // Plays this scene's music only when no permanent music object is carried over.
        if (!Main.main || !Main.main.GetPermanentMusicObject()) {
            sndMusic.Play();
            Main.sndCurrentMusic = sndMusic;
        }

        setRandomBgSKU();
    }

    void setRandomBgSKU() {
        int random_index = UnityEngine.Random.Range(0, 3);
        print("  setRandomBgSKU()  frameNum: " + random_index);

        // Shows one of frames 0 to 2 on the far background clip; integer Random.Range excludes 3.
        mcFarB_BackSKU.gotoAndStop(random_index);
    }
	
	void OnIntroAnimDone(TubeEvent Event) {
		mcAnim.play("start_gameplay",false,false);
        mcTractor.gameObject.SetActive(true);
        mcWagon.gameObject.SetActive(true);
        mcLandscapeRoot.gameObject.SetActive(true);

        mcTractor.play("tractor_normal", true, false);
        mcWagon.play("wagoncycle", true, false);

        // Each distance is the x gap between a layer and its B copy; MoveLandscape wraps by twice
        // this gap so the two copies leapfrog. The front pair reuses the near gap.
        distLandscapeFar = mcLandscapeFarB.transform.position.x - mcLandscapeFar.transform.position.x;
        distLandscapeMid = mcLandscapeMidB.transform.position.x - mcLandscapeMid.transform.position.x;
        distLandscapeNear = mcLandscapeNearB.transform.position.x - mcLandscapeNear.transform.position.x;
        distLandscapeFront = distLandscapeNear;
        distLandscapeOverlay = mcLandscapeOverlayB.transform.position.x - mcLandscapeOverlay.transform.position.x;

        // A permanent music object still playing from earlier is stopped and replaced by this
        // scene's music.
        if (Main.main.GetPermanentMusicObject()) {
            Main.main.GetPermanentMusicObject().Stop();
            Main.main.SetPermanentMusicObject(null);
            sndMusic.Play();
            Main.sndCurrentMusic = sndMusic;

        }

        sndTractorSlow.Play();
		isInputAllowed = true;
        setRandomBgSKU();
    }
	
	void MoveLandscape( FlashMovieClip layer, Vector3 speed, float layer_dist) {
		layer.transform.position -= speed;
		// Once the layer's right edge passes x = -200 it jumps forward by layer_dist; e.g. with a
		// gap of 1000 the copy moves 2000 to the right, past its partner.
		if ( layer.getBounds().max.x < -200) { // start on top of second layer
			layer.transform.position += new Vector3( layer_dist,0,0);

            // Only the far B copy reselects a random frame when it wraps.
            if (layer == mcLandscapeFarB) {
                setRandomBgSKU();
            }
		}
	}
	
	void Update() {
        if (Input.GetKeyDown(KeyCode.Escape))
            Main.main.JumpToScene("scene_050_Crane", null);

        if (!isInputAllowed)
            return;

        // True only on the frame a press begins, so the boost clip and sound start once rather
        // than every frame held.
        bool isFirstFrame = false;
        int numPoints = Utils.GetNumInputPoints();
        for (int i = 0; i < numPoints; ++i) {
            if (Utils.GetInputPointDown(i)) {
                isButtonDown = true;
                isFirstFrame = true;
                lastMousePos = Utils.GetInputPoint(i).x;
                dragTouch = Utils.GetTouch(i);
			}
		}

		// Releasing always ends the boost; moving off the tractor while still pressing leaves
		// speed_boost at 3.
		if (isButtonDown && dragTouch.GetUp()) {
            isButtonDown = false;
            if (speed_boost > 0) {
                // Deactivate boost
                speed_boost = 0;
                mcTractor.stop();
                mcTractor.play("tractor_normal", true, false);
                sndTractorFast.Stop();
                sndTractorSlow.Play();
            }
		}

        if (isButtonDown) {
            Ray ray = Camera.mainCamera.ScreenPointToRay(dragTouch.GetPoint());
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                if (hit.collider.name == "mc_tractorside") {
                    // Activate boost
                    if (isFirstFrame) {
                        mcTractor.play("tractor_fast", true, false);
                        sndTractorSlow.Stop();
                        sndTractorFast.Play();
                    }
                    speed_boost = 3;
                } else if (isFirstFrame) { // Any random click on landscape
                    FlashMovieClip clip = hit.collider.GetComponent<FlashMovieClip>();
                    if (clip) {
                    }
                }
            }
        }
		
        if (!mcWagon.isPlaying) {
            mcWagon.play("wagoncycle",false,false);
        }
		
		Vector3 speed = new Vector3( Time.deltaTime, 0, 0);
		// Boost multiplies speed by 1 + 3 = 4, e.g. 640 units per second instead of 160.
		speed *= 160 * (1 + speed_boost );
        progress += speed.x;
        // The stop sound starts 100 units before the scene change, and the isPlaying check skips
        // restarting it while it plays.
        if (progress > 11900 && !sndTractorStop.isPlaying) {
            sndTractorSlow.Stop();
            sndTractorFast.Stop();
            sndTractorStop.Play();
        }


        if (progress > 12000) {
            isInputAllowed = false;
			Main.main.JumpToScene("scene_070_PickupGroceries", sndMusic);
		}

        MoveLandscape(mcLandscapeNear, speed, distLandscapeNear * 2);
        MoveLandscape(mcLandscapeNearB, speed, distLandscapeNear * 2);
        
        MoveLandscape(mcLandscapeFront, speed, distLandscapeFront * 2);
        MoveLandscape(mcLandscapeFrontB, speed, distLandscapeFront * 2);

        MoveLandscape(mcLandscapeMid, speed * 0.5f, distLandscapeMid * 2);
        MoveLandscape(mcLandscapeMidB, speed * 0.5f, distLandscapeMid * 2);

        MoveLandscape(mcLandscapeFar, speed * 0.25f, distLandscapeFar * 2);
        MoveLandscape(mcLandscapeFarB, speed * 0.25f, distLandscapeFar * 2);

        MoveLandscape(mcLandscapeOverlay, speed * 2, distLandscapeOverlay * 2);
        MoveLandscape(mcLandscapeOverlayB, speed * 2, distLandscapeOverlay * 2);

        
        // Rotation in degrees is distance over circumference times 360; e.g. 3.2 units on the 68.5
        // radius wheel (about 430.2 around) turns it by about 2.68 degrees.
        for( int i = 0; i < 3; ++i ) {
            float radius = radiusWheels[i];
            float circle_length = 2f * 3.14f * radius;
            pivotWheels[i].Rotate( new Vector3(0,0, -speed.x / circle_length * 360) );
		}
    }
}
