/*
 * Plays an animation on this object's FlashMovieClip when a touch's nearest raycast hit is this
 * object. The clip may be started only when it is stopped or is playing override_frame. An empty
 * anim_frame plays from frame 0. When both resume_loop_frame and anim_frame are set,
 * resume_loop_frame is started once anim_frame finishes. A looping click sound is stopped once the
 * clip stops or resumes. All input is ignored while the cross-promotion gate is open.
 */
using UnityEngine;

public class PlayAnimOnClick : MonoBehaviour
{
    public string anim_frame;
    public string override_frame;
    public string resume_loop_frame;
    public AudioSource sndClick;


    private FlashMovieClip mc_resume_clip;
    private FlashMovieClip mcStopSoundWhenThisClipStops;

    void OnAnimDone(TubeEvent ev)
    {
        // After anim_frame ends, the resume sequence starts and a looping click sound is stopped
        // so it does not run on.
        mc_resume_clip.play(resume_loop_frame, true);
        if (sndClick && sndClick.loop) sndClick.Stop();
    }

    void Update()
    {
        if (CrossPromotionController.Instance && CrossPromotionController.Instance.IsActive)
        {
            return;
        }
        // A looping click sound is tied to the clip that started it and stops in the first frame
        // that clip is no longer playing.
        if (mcStopSoundWhenThisClipStops != null && !mcStopSoundWhenThisClipStops.isPlaying)
        {
            mcStopSoundWhenThisClipStops = null;
            sndClick.Stop();
        }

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
                    if (hit.collider.gameObject == gameObject)
                    {
                        FlashMovieClip mc = hit.collider.gameObject.GetComponent<FlashMovieClip>();
                        // With override_frame "idle", a touch while "idle" plays is accepted, but
                        // a touch while "click" still plays is ignored.
                        if (!mc.isPlaying || override_frame == mc.curPlayingSequenceName)
                        {
                            if (anim_frame == string.Empty) mc.play(0);
                            else mc.play(anim_frame);

                            if (sndClick)
                            {
                                sndClick.Play();
                                if (sndClick.loop) mcStopSoundWhenThisClipStops = mc;
                            }

                            // The finish callback is added only when both sequence names are set,
                            // since it needs both.
                            if (resume_loop_frame != string.Empty && anim_frame!=string.Empty)
                            {
                                mc.addAnimationFinishCallback(anim_frame, OnAnimDone);
                                mc_resume_clip = mc;
                            }

                        }
                    }
                }
            }
        }
    }
}
