/*
 * Runs a group of Transition components together and calls one callback after the slowest of them
 * should have finished. Each child is put back at its starting point before its move begins, so a
 * sequence can be played again.
 */
using System;
using UnityEngine;

namespace Mitatro
{
    public class TransitionManager : MonoBehaviour
    {

        public Transition[] Transitions;

        void Start()
        {
            for (int i = 0; i < Transitions.Length; i++)
            {
                Transitions[i].transform.position = Transitions[i].StartFromPosition;
            }
        }
        public void TransitionIn(Action onComplete = null)
        {
            var transitionDuration = 0f;
            var temp = 0f;
            for (int i = 0; i < Transitions.Length; i++)
            {
                Transitions[i].transform.position = Transitions[i].StartFromPosition;
                Transitions[i].TransitionIn();
                // The wait is the largest Delay + Duration among the children. For children of 0.2
                // + 1 and 0 + 1.5 it is 1.5, so onComplete fires at 1.6 seconds after the extra
                // 0.1. An empty array gives 0.1.
                temp = Transitions[i].Delay + Transitions[i].Duration;
                if (temp > transitionDuration)
                {
                    transitionDuration = temp;
                }
            }
            if (onComplete != null)
            {
                LeanTween.delayedCall(transitionDuration + 0.1f, onComplete);
            }
        }
        public void TransitionOut(Action onComplete = null)
        {
            var transitionDuration = 0f;
            var temp = 0f;
            for (int i = 0; i < Transitions.Length; i++)
            {
                Transitions[i].transform.position = Transitions[i].OnScreenPosition;
                Transitions[i].TransitionOut();
                temp = Transitions[i].Delay + Transitions[i].Duration;
                if (temp > transitionDuration)
                {
                    transitionDuration = temp;
                }
            }
            if (onComplete != null)
            {
                LeanTween.delayedCall(transitionDuration + 0.1f, onComplete);
            }
        }
    }
}
