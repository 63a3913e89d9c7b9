/*
 * Describes one hint target and drives the shared HandController for it. PlayHint places the
 * controller, sets its type and drag point, then starts the animation; HandAnimationController
 * must be assigned first, as Hint.Start does.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class Hintable : MonoBehaviour
{
    public enum HintType
    {
        Click,
        Drag,
        HighlightOnly
    }
 
    #region Serialized Fields
    [SerializeField]
    private HintType _type;
    [SerializeField]
    private Transform _hintPosition;
    [SerializeField]
    private Transform _dragTowards;
    /// <summary>
    /// Hint only picks targets whose flag is true, and the first such one in its list wins.
    /// </summary>
    [SerializeField]
    private bool _isActive = true;
    [SerializeField]
    private List<Transform> _randomizedHintPositions = new List<Transform>();
    #endregion
 
    #region Properties
    public bool IsActive
    {
        get { return this._isActive; }
        set { this._isActive = value; }
    }
 
    public HandController HandAnimationController { get; set; }
    #endregion
 
    #region Hint Code
    public void PlayHint()
    {
        this.PositionHint();
 
        this.HandAnimationController.SetType(this._type);
 
        if (this._type == HintType.Drag)
        {
            this.HandAnimationController.SetDragPoint(this._dragTowards);
        }
        else
        {
            // Clearing the drag point keeps a previous Drag hint's target from lingering in the
            // controller.
            this.HandAnimationController.SetDragPoint(null);
        }
 
        this.HandAnimationController.PlayHandAnimation(this);
    }
 
    /// <summary>
    /// Chooses the position in order: explicit _hintPosition, else a random entry from
    /// _randomizedHintPositions, else this object's own position; the controller's z is kept in
    /// every case.
    /// </summary>
    private void PositionHint()
    {
        
        print("position hint");
        if(this._hintPosition != null)
        {
            
            this.HandAnimationController.gameObject.transform.position = new Vector3(this._hintPosition.transform.position.x, this._hintPosition.transform.position.y, this.HandAnimationController.gameObject.transform.position.z);
        }
        else if (this._randomizedHintPositions.Count != 0)
        {
            print("posiion should be random");
            // Integer Random.Range excludes the upper bound, so with 3 entries the index is 0, 1
            // or 2.
            Transform t = this._randomizedHintPositions[UnityEngine.Random.Range(0, this._randomizedHintPositions.Count())];
            this.HandAnimationController.gameObject.transform.position = new Vector3(t.position.x, t.position.y, this.HandAnimationController.gameObject.transform.position.z);
        }
        else
        {
            this.HandAnimationController.gameObject.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.HandAnimationController.gameObject.transform.position.z);
        }
    }
    #endregion
}
