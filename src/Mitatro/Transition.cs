/*
 * Slides one object between three configured positions with LeanTween. The object starts at
 * StartFromPosition. TransitionIn moves it to OnScreenPosition and TransitionOut moves it to
 * EndToPosition, both with the same Duration, Delay and easing. Once the delay has passed, a sound
 * for that direction plays, and an optional callback runs when the move should be done. The three
 * *Enabled properties snap the object straight to one position and clear the other two flags. With
 * AutoPlay set, the object enters on its own at Start.
 */
using UnityEngine;
using System;

namespace Mitatro
{
    [System.Serializable]
    public class Transition : MonoBehaviour
    {

        [SerializeField] public bool AutoPlay;
        [SerializeField] public float Duration = 1;
        [SerializeField] public float Delay;
        [SerializeField] public string TransitionInAudio;
        [SerializeField] public string TransitionOutAudio;
        [SerializeField] public LeanTweenType AnimationType;
        [SerializeField] public Vector3 OnScreenPosition;
        [SerializeField] public Vector3 StartFromPosition;
        [SerializeField] public Vector3 EndToPosition;
        private bool _OnScreenPositionEnabled = true;
        private bool _StartFromPositionEnabled;
        private bool _EndToPositionEnabled;
        public System.Action OnTransitionInComplete = null;
        public System.Action OnTransitionOutComplete = null;
        /// <summary>
        /// Setting any of these three to true snaps the object and sets the other two to false.
        /// Setting one to false only clears its flag and leaves the object where it is, so the
        /// nested false assignments stop the chain there.
        /// </summary>
        public bool StartFromPositionEnabled
        {
            get { return _StartFromPositionEnabled; }
            set
            {
                _StartFromPositionEnabled = value;
                if (value)
                {
                    transform.position = StartFromPosition;
                    OnScreenPositionEnabled = false;
                    EndToPositionEnabled = false;
                }
            }
        }

        public bool OnScreenPositionEnabled
        {
            get { return _OnScreenPositionEnabled; }
            set
            {
                _OnScreenPositionEnabled = value;
                if (value)
                {
                    transform.position = OnScreenPosition;
                    StartFromPositionEnabled = false;
                    EndToPositionEnabled = false;
                }
            }
        }
        public bool EndToPositionEnabled
        {
            get { return _EndToPositionEnabled; }
            set
            {
                _EndToPositionEnabled = value;
                if (value)
                {
                    transform.position = EndToPosition;
                    StartFromPositionEnabled = false;
                    OnScreenPositionEnabled = false;
                }
            }
        }
        
        void Awake()
        {
            // Places the object at its off-screen start before the first frame, so an AutoPlay
            // entrance begins from StartFromPosition.
            transform.position = StartFromPosition;
        }
        void Start()
        {
            if (AutoPlay)
            {
                TransitionIn(OnTransitionInComplete);
            }
        }
        public void TransitionIn(Action onComplete = null)
        {
            try
            {
                LeanTween.move(gameObject, OnScreenPosition, Duration)
                        .setDelay(Delay)
                        .setEase(AnimationType);
                if (onComplete != null)
                {
                    // The callback is timed on its own rather than attached to the tween and fires
                    // at Delay + Duration. With Delay 0.5 and Duration 1, it runs after 1.5
                    // seconds, while the entry sound plays at 0.5 seconds.
                    LeanTween.delayedCall(Duration + Delay, onComplete);
                }
                LeanTween.delayedCall(Delay, OnTransitionInStart);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            
        }
        public void TransitionOut(Action onComplete = null)
        {
            try
            {
				LeanTween.move(gameObject, EndToPosition, Duration)
					.setDelay(Delay)
					.setEase(AnimationType);
				if (onComplete != null)
				{
					LeanTween.delayedCall(Duration + Delay, onComplete);
				}
				// Same timing as TransitionIn: the exit sound plays at Delay and the callback runs
				// at Delay + Duration.
				LeanTween.delayedCall(Delay, OnTransitionOutStart);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            
        }
        private void OnTransitionInStart()
        {
            try
            {
                if (TransitionInAudio != null && TransitionInAudio != string.Empty)
                {
                    // Nothing plays when TransitionInAudio is null or empty; a missing
                    // SoundManager.instance or a failed play is logged, not thrown.
                    SoundManager.instance.Play(TransitionInAudio, 0, 0.3f, ESoundChannel.FX);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            
        }
        private void OnTransitionOutStart()
        {
            try
            {
                if (TransitionOutAudio != null && TransitionOutAudio != string.Empty)
                {
                    SoundManager.instance.Play(TransitionOutAudio, 0, 0.3f, ESoundChannel.FX);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            
        }
    }
}
