/*
 * On start, waits 0.3 seconds through the tween library, then plays the screen's transition in and
 * logs any error instead of throwing.
 */
using UnityEngine;

using Mitatro;

public class MainMenuScreen : MonoBehaviour 
{
    public TransitionManager transitionManager;

    void Awake()
    {
        transitionManager = GetComponent<TransitionManager>();
    }

    void Start()
    {        
        LeanTween.delayedCall(0.3f, DelayedStart);
    }

    void DelayedStart()
    {
        try
        {
            transitionManager.TransitionIn(null);
        }
        catch(System.Exception ex){
            Debug.LogError(ex);
        }
    }
}
