/*
 * Runs the river scene. mcAnim plays the intro until frame 197, and then the level and the chosen
 * boat are shown. Each frame the level's rigidbody is given a downward velocity of levelSpeed. The
 * boat's rigidbody is pushed toward the dragged point, and its sprite sequence follows the
 * steering angle. Contacts slow the level and push the boat aside, while triggers speed the level
 * up. Touches on named animals play their animation and sound. Reaching the end-zone trigger, or
 * the level dropping below y 0, jumps to scene_040_PickupHay with the music.
 */
using System;
using System.Linq;
using UnityEngine;

public class SailBoat : MonoBehaviour
{
    /// <summary>
    /// The level's normal downward speed, in world units per second.
    /// </summary>
    private const float defaultLevelSpeed = 150;
    public float velMultiplier = 1;

    public FlashMovieClip mcAnim;
    public FlashMovieClip mcIntro;
    public FlashMovieClip mcBoat;
    public FlashMovieClip mcLevel;
    public Collider colliderEndZone;

    public Rigidbody bodyBoat;

    public FlashMovieClip[] mcLevelParts;

    public Transform pivotBoatGfx;
    public FlashMovieClip[] mcBoatTypes;
    public FlashMovieClip mcBoatWave;
    public FlashMovieClip mcIntroBoat;
    public FlashMovieClip[] mcAnimalAnims;

    public AudioSource sndMusic;
    public AudioSource sndAmbience;

    public AudioSource sndCrocodile;
    public AudioSource sndHippo;
    public AudioSource sndMonkeys;
    public AudioSource sndTurtle;
    public AudioSource sndWave;
           
    /// <summary>
    /// targetPos is the clamped world point the boat is pushed toward while a drag lasts.
    /// </summary>
    Vector3 targetPos;
    bool isDragging;

    float levelSpeed;

    bool isInFastStream = false;

    bool isColliding = false;

    float currentBoatAngle = 0;
    float timeSinceLastBoatAngleChange = 0;

    float boatWaveTimer = 0;

    Utils.UtilTouch dragTouch;

    void Start()
    {

        if (Main.main == null)
        {
            Application.LoadLevelAdditive("scene_000_SplashLoader");
            Main.currentScene = "Scene_030_SailBoat";
        }

        CapeAnalytics.LogEvent("Scene_030_SailBoat");
        PlayerPrefs.SetInt("scene_030_SailBoat", 1);
        PlayerPrefs.Save();

        mcAnim.play("intro_cut");
        mcIntro.play("intro_cut");
        // The level starts at frame 197 rather than at the end of "intro_cut". Update also starts
        // it if mcAnim stops before the level is active.
        mcAnim.addFrameCallback(197, OnIntroAnimFinished);

        foreach (FlashMovieClip mc in mcAnimalAnims)
        {
            mc.play("idle", true);
        }

        mcLevel.gameObject.SetActive(false);
        mcBoat.gameObject.SetActive(false);
        targetPos = bodyBoat.gameObject.transform.position;
        isDragging = false;
        dragTouch = null;
        levelSpeed = defaultLevelSpeed;

        timeSinceLastBoatAngleChange = 0;
        currentBoatAngle = 0;

        boatWaveTimer = 0;

        Debug.Log("boattype" + Main.boatType);
        // The boat is picked from mcBoatTypes by 0-based boatType. The intro boat shows frame
        // boatType + 1 of a single clip instead.
        mcBoat = mcBoatTypes[Main.boatType];
        mcIntroBoat.gotoAndStop(Main.boatType + 1);

        sndMusic.Play();
        Main.sndCurrentMusic = sndMusic;
        sndAmbience.Play();

        // Frame rate is set to 30 fps for this scene.
        Application.targetFrameRate = 30;
    }

    void OnIntroAnimFinished(TubeEvent te)
    {
        mcLevel.gameObject.SetActive(true);
        mcBoat.gameObject.SetActive(true);
        mcAnim.play("gameplay");
    }

    void OnTriggerEnter(Collider other)
    {
        // Apart from the end zone, any trigger counts as fast stream and doubles levelSpeed to
        // 300.
        if (other == colliderEndZone) { Main.main.JumpToScene("scene_040_PickupHay", sndMusic); return; }

        isInFastStream = true;
        levelSpeed = 300;
    }

    void OnTriggerExit(Collider other)
    {
        // Leaving any trigger restores the default speed.
        isInFastStream = false;
        levelSpeed = defaultLevelSpeed;
    }

    void OnAnimalAnimDone(TubeEvent te)
    {
        // The finished clip comes from the event, so one handler serves every animal.
        FlashMovieClip mc = te.currentTarget as FlashMovieClip;
        mc.play("idle", false);
    }

    void PlayAnimalAnim(Collider col)
    {

        // Animals are told apart by substrings of the collider's name. An "abe" collider whose
        // name also contains "_1" is handled as "padde".
        bool isAbe = col.name.Contains("abe");
        bool isPadde = col.name.Contains("padde");
        bool isFlodhest = col.name.Contains("flodhest");
        bool isPalme = col.name.Contains("palme") ;
        bool isKrok = col.name.Contains("krok");
        if (isAbe && col.name.Contains("_1"))
        {
            isAbe = false;
            isPadde = true;
        }
        if (isAbe || isPadde || isFlodhest || isKrok || isPalme)
        {
            FlashMovieClip mc = col.GetComponent<FlashMovieClip>();

            // "active" is replayed if another sequence is current. It is also replayed if the clip
            // has stopped on "active", except for "krok", which stays on its last frame.
            if (mc.curPlayingSequenceName != "active" || (!mc.isPlaying && (isAbe || isPadde || isFlodhest || isPalme)))
            {
                mc.play("active");
                // Only "flodhest" and "palme" clips return to "idle" through the finish callback.
                if (!isKrok && !isPadde && !isAbe) mc.addAnimationFinishCallback("active", OnAnimalAnimDone);
                
                if (isAbe)
                {
                    Debug.Log("abe");
                    // Each animal sound is left alone while it is still playing, so repeated
                    // touches do not restart it.
                    if (!sndMonkeys.isPlaying)
                        sndMonkeys.Play();

                }
                if (isPadde)
                {
                    Debug.Log("padde");
                    if (!sndTurtle.isPlaying)
                        sndTurtle.Play();
                }
                if (isFlodhest)
                {
                    Debug.Log("flodhest");
                    if (!sndHippo.isPlaying)
                        sndHippo.Play();
                }
                if (isKrok)
                {
                    Debug.Log("croc");
                    if (!sndCrocodile.isPlaying)
                        sndCrocodile.Play();
                }
                if (isPalme) //aka picnic or camping
                {
                    Debug.Log("picnic or camping");
                    
                }
            }
        }
    }

    bool gotCollision;

    void OnCollisionEnter(Collision col)
    {

        print("OnCollisionEnter..." + col);

        

        // Contacts are ignored until the level becomes active after the intro.
        if (!mcLevel.gameObject.activeInHierarchy) return;


        
        print("OnCollisionEnter.. col.gameObject.name:."+col.gameObject.name);

        gotCollision = true;
        isColliding = true;
        // The first contact's other collider is handled like a touched animal, so bumping an
        // animal plays it.
        PlayAnimalAnim(col.contacts[0].otherCollider);
    }

    void OnCollisionStay(Collision col)
    {
        if (!mcLevel.gameObject.activeInHierarchy) return;

        for (int i = 0; i < col.contacts.Count(); i++)
        {
            Vector3 normal = col.contacts[i].normal;
            // Only contacts whose normal has a vertical part above 0.1 slow the level.
            if (Mathf.Abs(normal.y) > 0.1)
            {

                // Speed drops by 180 × |normal.y|. For example, normal.y 0.5 gives 150 - 90 = 60,
                // and |normal.y| of 0.834 or more gives 0.
                levelSpeed = Mathf.Clamp(defaultLevelSpeed - Mathf.Abs(normal.y * 180), 0, defaultLevelSpeed);

                if (!isDragging)
                {
                    // The sideways push shrinks as the normal tilts sideways: |normal.x| 0.25
                    // gives 5000, and 0.5 or more gives 0. Its x sign follows normal.x, and a
                    // further 10000 is added upward for each contact.
                    float forceSideways = Mathf.Max(0, 1 - Mathf.Abs(normal.x) * 2) * 10000;
                    if (normal.x > 0)
                    {
                        bodyBoat.AddForce(new Vector3(Mathf.Abs(normal.y), Mathf.Abs(normal.x), 0) * forceSideways);
                    }
                    else
                    {
                        bodyBoat.AddForce(new Vector3(-Mathf.Abs(normal.y), Mathf.Abs(normal.x), 0) * forceSideways);
                    }
                    bodyBoat.AddForce(new Vector3(0, 10000, 0));
                }
            }
        }
    }

    void OnCollisionExit(Collision col)
    {
        print("OnCollisionExit...");
        
        if (!mcLevel.gameObject.activeInHierarchy) return;

        // Leaving a contact restores the default speed.
        isColliding = false;
        levelSpeed = defaultLevelSpeed;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Main.main.JumpToScene("scene_020_BuildBoat");
        }

        // Until the level is active, only the intro runs. If mcAnim has already stopped, gameplay
        // is started here.
        if (!mcLevel.gameObject.activeSelf)
        {
            if(!mcAnim.isPlaying)
            {
                print(" BADABING!! weirdness:: Oops, the intro is over, but the scene is not turned on!!  ");
                OnIntroAnimFinished(null);
            }
            return;
        }
        int numTouches = Utils.GetNumInputPoints();
        for (int i = 0; i < numTouches; i++)
        {
            // Each new touch checks for an animal and starts a wave 80 right and 120 below the
            // boat. It also becomes the drag touch, replacing any earlier one.
            if (Utils.GetInputPointDown(i))
            {

                Vector2 touchPos = Utils.GetInputPoint(i);

                Ray ray = Camera.main.ScreenPointToRay(touchPos);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    PlayAnimalAnim(hit.collider);
                }

                mcBoatWave.transform.position = mcBoat.transform.position + new Vector3(80, -120, 0);
                mcBoatWave.play(0);
                sndWave.Play();

                isDragging = true;
                dragTouch = Utils.GetTouch(i);
            }
        }
        if (isDragging && dragTouch.GetUp())
        {

            isDragging = false;
            dragTouch = null;

            // Setting this to 1 makes the next drag choose a sprite in its first frame, since 1 is
            // above the 0.25 s step.
            timeSinceLastBoatAngleChange = 1;

            mcBoat.play("straight", true);
        }

        boatWaveTimer += Time.deltaTime;
        if (boatWaveTimer > 2)
        {
            boatWaveTimer = 0;
        }

        if (isDragging)
        {
            targetPos = Camera.main.ScreenToWorldPoint(dragTouch.GetPoint());
            targetPos.z = -200;

            // The target is kept between y 70 and 630 at z -200.
            targetPos.y = Mathf.Clamp(targetPos.y, 70, 630);

            Vector3 currentPos = bodyBoat.gameObject.transform.position;
            Vector3 dir = targetPos - currentPos;

            // The angle from straight up is measured with an upward bias of 10 + |dx| / 2, so
            // sideways drags read less steep. For example, dir (100, 0) becomes (100, 60), about
            // 59°, which plays "straight_right".
            float boatAngle = Vector3.Angle(new Vector3(0, 1, 0), dir + new Vector3(0, 10 + Mathf.Abs(dir.x) * 0.5f, 0));
            if (dir.x < 0) boatAngle = -boatAngle;

            timeSinceLastBoatAngleChange += Time.deltaTime;

            // The sprite changes at most every 0.25 s. Up to 20° plays "straight", 20° to 70°
            // plays "straight_left" or "straight_right", and beyond 70° plays "left" or "right".
            if (timeSinceLastBoatAngleChange > 0.25f)
            {
                timeSinceLastBoatAngleChange = 0;

                if (boatAngle < -20)
                {
                    if (boatAngle < -70)
                    {
                        mcBoat.play("left", true);
                        currentBoatAngle = -80;
                    }
                    else
                    {
                        mcBoat.play("straight_left", true);
                        currentBoatAngle = -40;
                    }
                }
                else if (boatAngle > 20)
                {
                    if (boatAngle > 70)
                    {
                        mcBoat.play("right", true);
                        currentBoatAngle = 80;
                    }
                    else
                    {
                        mcBoat.play("straight_right", true);
                        currentBoatAngle = 40;
                    }
                }
                else
                {
                    mcBoat.play("straight", true);
                    currentBoatAngle = 0;
                }
            }
        }

        // Once the level has moved below y 0, its velocity is zeroed and the next scene starts.
        if (mcLevel.transform.position.y < 0)
        {
            print(" RESET MCLEVEL velocity!!!  Jump To Scene 40!!!  ");
            mcLevel.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
            Main.main.JumpToScene("scene_040_PickupHay", sndMusic);
            return;
        }

        // While gotCollision is still false, a lowered speed is put back to the default.
        if (levelSpeed < defaultLevelSpeed && !gotCollision)
        {
            levelSpeed = defaultLevelSpeed;
        }

        if (levelSpeed > 0)
        {
            // The velocity is set every frame. When levelSpeed is 0, the level keeps whatever
            // velocity it had.
            mcLevel.GetComponent<Rigidbody>().velocity = new Vector3(0, -levelSpeed, 0);
        }
        if (isDragging)
        {
            Vector3 boatPos = bodyBoat.gameObject.transform.position;
            // Pulls within 5 units are skipped, and longer pulls are capped at 200 before scaling
            // by 100. A target 300 away therefore pushes with 20000.
            if ((boatPos - targetPos).magnitude > 1)
            {
                Vector3 boatMove = targetPos - boatPos;
                float boatMovelength = boatMove.magnitude;
                if (boatMovelength > 5)
                {
                    float topSpeed = 200;
                    if (boatMovelength > topSpeed)
                    {
                        boatMove = boatMove.normalized * topSpeed;
                    }
                    bodyBoat.AddForce(new Vector3(boatMove.x, boatMove.y, boatMove.z) * 100);
                }
            }
        }

        if (bodyBoat.gameObject.transform.position.y > 580)
        {

            // Above y 580 the boat is pushed down by 100 per unit over: at y 600 that is -2000.
            float extraForceHack = bodyBoat.gameObject.transform.position.y - 580;
            bodyBoat.AddForce(new Vector3(0, -(extraForceHack * 100), 0));
        }


    }

    void FixedUpdate()
    {
        // Waking the level's rigidbody at every physics step stops it from sleeping, since a
        // sleeping body would not move with the velocity set in Update.
        mcLevel.GetComponent<Rigidbody>().WakeUp();
    }

}
