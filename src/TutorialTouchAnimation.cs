/*
 * Loops a tutorial touch hint. AnimationIn and AnimationOut each start scale, rotate and alpha
 * tweens and register the other method as the scale tween's completion callback, so once either is
 * called the two keep alternating. The in phase grows the hint to a random 0.8 to 1 scale per axis
 * and fades it in; the out phase shrinks it to 0.5 to 0.7 and fades it out.
 */
using UnityEngine;

public class TutorialTouchAnimation :WigglingTransform
{

    /// <summary>
    /// Each phase lasts one second, and Delay is never assigned in this class, so it stays 0; one
    /// full in-and-out cycle therefore takes about two seconds.
    /// </summary>
    private float Duration = 1;
    private float Delay;
    private float ScaleX;
    private float ScaleY;



    protected override void AnimationIn()
    {
        ScaleX = UnityEngine.Random.Range(0.8f, 1);
        ScaleY = UnityEngine.Random.Range(0.8f, 1);

        // UI objects use LeanTween's RectTransform overloads and rotate by a float angle (-17),
        // instead of the Vector3 (0,0,-30) used for other objects.
        if (transform is RectTransform)
        {
            // Only the scale tween carries the completion callback, so the next phase starts when
            // scaling ends.
            LeanTween.scale((RectTransform)gameObject.transform, new Vector3(ScaleX,ScaleY, 1), Duration).setOnComplete(AnimationOut).setDelay(Delay).setEase(LeanTweenType.easeOutElastic);
            LeanTween.rotate((RectTransform)gameObject.transform, -17, Duration).setDelay(Delay).setEase(LeanTweenType.easeShake);
            LeanTween.alpha((RectTransform)gameObject.transform, 1f, Duration).setDelay(Delay).setEase(LeanTweenType.easeOutElastic);

        }
        else
        {
            LeanTween.scale(gameObject, new Vector3(ScaleX, ScaleY, 1), Duration).setOnComplete(AnimationOut).setDelay(Delay).setEase(LeanTweenType.easeOutElastic);
            LeanTween.rotate(gameObject, new Vector3(0,0,-30), Duration).setDelay(Delay).setEase(LeanTweenType.easeShake);
            LeanTween.alpha(gameObject, 1f, Duration).setDelay(Delay).setEase(LeanTweenType.easeOutElastic);
        }
    }

    protected override void AnimationOut()
    {
        ScaleX = UnityEngine.Random.Range(0.5f, 0.7f);
        ScaleY = UnityEngine.Random.Range(0.5f, 0.7f);

        if (transform is RectTransform)
        {
            LeanTween.scale((RectTransform)gameObject.transform, new Vector3(ScaleX, ScaleY, 1), Duration).setOnComplete(AnimationIn).setDelay(Delay);
            LeanTween.rotate((RectTransform)gameObject.transform, 17, Duration).setDelay(Delay).setEase(LeanTweenType.easeShake);
            LeanTween.alpha((RectTransform)gameObject.transform, 0, Duration).setDelay(Delay);
        }
        else
        {
            LeanTween.scale(gameObject, new Vector3(ScaleX, ScaleY, 1), Duration).setOnComplete(AnimationIn).setDelay(Delay);
            LeanTween.rotate(gameObject, new Vector3(0, 0, 30), Duration).setDelay(Delay).setEase(LeanTweenType.easeShake);
            LeanTween.alpha(gameObject, 0f, Duration).setDelay(Delay);
        }
    }

}
