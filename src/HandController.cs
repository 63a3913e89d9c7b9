/*
 * Plays a hint hand and a highlight on FlashMovieClips, then raises OnAnimationDone once the
 * sequence for the current hint type ends. A caller sets the type with SetType and, for drags, a
 * target with SetDragPoint, then calls PlayHandAnimation. That call restarts the hand from the
 * local position and scale captured in Start. Click and Drag run the highlight without completion
 * alongside a hand coroutine that dispatches, while HighlightOnly lets the highlight dispatch.
 * Drag hands off to an iTween move whose completion callback finishes the sequence.
 */
using UnityEngine;
using System.Collections;

public class HandController : MonoBehaviour
{
    public delegate void HintableAnimationEventHandler();
 
    #region Serialized Fields
    [SerializeField]
    private FlashMovieClip _anim;
    [SerializeField]
    private FlashMovieClip _highlightAnim;
    [SerializeField]
    private FlashMovieClip _handAnim;
    #endregion
 
    /// <summary>
    /// Raised once per hint when its dispatching sequence finishes; Hint subscribes to it to
    /// restart its idle countdown.
    /// </summary>
    public event HintableAnimationEventHandler OnAnimationDone;
 
    #region Private Variables
    private Transform _dragTowards;
    /// <summary>
    /// Captured in Start so each new hint starts the hand where it was authored, undoing earlier
    /// drags and mirroring.
    /// </summary>
    private Vector3 _originalHandPosition;
    private Vector3 _originalHandScale;
    private Hintable.HintType _type;
    #endregion
 
    public void SetType(Hintable.HintType type)
    {
        this._type = type;
    }
 
    public void SetDragPoint(Transform dragPoint)
    {
        this._dragTowards = dragPoint;
    }
 
    public void PlayHandAnimation(Hintable hintable)
    {
        this._handAnim.gameObject.transform.localPosition = this._originalHandPosition;
        this._handAnim.transform.localScale = this._originalHandScale;
 
        // Mirrors the hand horizontally when the hinted object sits right of world x = 0; e.g. at
        // x = 3 a scale of (1,1,1) becomes (-1,1,1).
        if (hintable.transform.position.x > 0)
        {
            this._handAnim.transform.localScale = new Vector3(-this._handAnim.transform.localScale.x, this._handAnim.transform.localScale.y, this._handAnim.transform.localScale.z);
        }
 
        if (this._type == Hintable.HintType.Click)
        {
            // Highlight runs with dispatch off here because the tap coroutine raises the
            // completion event.
            this.StartCoroutine(this.PlayHighlightAnimation(false));
            this.StartCoroutine(this.PlayTap());
        }
        else if (this._type == Hintable.HintType.Drag)
        {
            this.StartCoroutine(this.PlayHighlightAnimation(false));
            this.StartCoroutine(this.PlayDrag());
        }
        else if (this._type == Hintable.HintType.HighlightOnly)
        {
            this.StartCoroutine(this.PlayHighlightAnimation(true));
        }
    }
 
    IEnumerator PlayTap()
    {
        this._handAnim.play("appear", false, false);
 
        while (this._handAnim.isPlaying)
        {
            yield return null;
        }
 
        this._handAnim.play("tap", false, false);
 
        while (this._handAnim.isPlaying)
        {
            yield return null;
        }
 
        this._handAnim.play("disappear", false, false);
 
        // Raised right after starting the disappear clip, without waiting for it to finish.
        if (this.OnAnimationDone != null)
        {
            this.OnAnimationDone();
        }
    }
 
    IEnumerator PlayDrag()
    {
        if (this._dragTowards == null)
        {
            Debug.LogError("Hintable [" + this.gameObject.name + "] Tried dragging, but has no target");
        }
 
        this._handAnim.play("appear", false, false);
 
        while (this._handAnim.isPlaying)
        {
            yield return null;
        }
 
        this._handAnim.play("fingerDown", false, false);
 
        while (this._handAnim.isPlaying)
        {
            yield return null;
        }

        Vector3 point = this._dragTowards.transform.position;
 
        // Moves the hand in world space to the target over one second; iTween then calls
        // OnDragAnimationComplete on this object, which plays fingerUp and disappear and raises
        // the event.
        iTween.MoveTo(this._handAnim.gameObject, iTween.Hash("position", point, "time", 1, "oncomplete", "OnDragAnimationComplete", "oncompletetarget", this.gameObject));
    }
 
    IEnumerator PlayHighlightAnimation(bool dispatchComplete)
    {
        this._highlightAnim.play("appear", false, false);
 
        while (this._highlightAnim.isPlaying)
        {
            yield return null;
        }
 
        this._highlightAnim.play("pulseLoop", false, false);
        while (this._highlightAnim.isPlaying)
        {
            yield return null;
        }
 
        this._highlightAnim.play("disappear", false, false);
        while (this._highlightAnim.isPlaying)
        {
            yield return null;
        }
 
        // Only HighlightOnly hints pass true, so Click and Drag hints get their single event from
        // the hand coroutines instead.
        if (dispatchComplete && this.OnAnimationDone != null)
        {
            this.OnAnimationDone();
        }
    }

 
    void Start()
    {
        _originalHandPosition = this._handAnim.gameObject.transform.localPosition;
        _originalHandScale = this._handAnim.gameObject.transform.localScale;
    }
 
    IEnumerator OnDragAnimationComplete()
    {
        this._handAnim.play("fingerUp", false, false);
        while (this._handAnim.isPlaying)
        {
            yield return null;
        }
 
        this._handAnim.play("disappear", false, false);
        while (this._handAnim.isPlaying)
        {
            yield return null;
        }
 
        if (this.OnAnimationDone != null)
        {
            this.OnAnimationDone();
        }
    }
}
