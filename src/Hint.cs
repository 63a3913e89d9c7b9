/*
 * Shows a hint after a period without one: Begin or Reset restarts the DoHint coroutine, which
 * waits _timeBeforeHints seconds and plays the first active Hintable. Start wires the shared
 * HandController into every listed Hintable and restarts the wait whenever a hint animation ends,
 * so hints repeat while the player stays idle.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;


public class Hint : MonoBehaviour
{
    public delegate void HintEventHandler(Hintable h);
 
    public event HintEventHandler OnHint;
    
    #region Private Variables
    [SerializeField]
    private List<Hintable> _hintables = new List<Hintable>();
    [SerializeField]
    private float _timeBeforeHints = 20f;
    private HandController _handController;
    #endregion
 
    void Start()
    {
        this._handController = GetComponent<HandController>();
 
        this._handController.OnAnimationDone += () => this.Reset();
 
        foreach (Hintable h in this._hintables)
        {
            h.HandAnimationController = this._handController;
        }
    }
    
    public void Begin()
    {
        this.Reset();
    }
 
    public void Reset()
    {
        // Stopping by name before starting keeps one countdown running; StopCoroutine(string) only
        // stops coroutines started by that string.
        this.StopCoroutine("DoHint");
        this.StartCoroutine("DoHint");
    }
 
    public void Stop()
    {
        this.StopCoroutine("DoHint");
    }
 
    IEnumerator DoHint()
    {
        yield return new WaitForSeconds(this._timeBeforeHints);
 
        Hintable hintable = this._hintables.Where(x => x.IsActive).FirstOrDefault();
        if (hintable != null)
        {
            hintable.PlayHint();
            if (this.OnHint != null)
            {
                this.OnHint(hintable);
            }
        }
    }
 
    public void ShowHint(Hintable hintable)
    {
        hintable.PlayHint();
    }
}
