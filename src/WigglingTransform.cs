/*
 * Loops a LeanTween scale animation on its game object. AnimationIn grows it to a random 1.1 to
 * 1.3 per axis, its completion starts AnimationOut to return it to 1, and that completion starts
 * AnimationIn again. Stopping, restarting and destroying each cancel every tween on the object.
 */
using UnityEngine;

public class WigglingTransform : MonoBehaviour
{
	int TweenId;

	/// <summary>
	/// Duration and Delay are private and not serialized, so every instance uses 1 second and no
	/// delay.
	/// </summary>
	float Duration = 1f;

	float Delay;

	float ScaleX;

	float ScaleY;

	public bool AutoStart = true;

	void Start()
	{
		if (AutoStart)
		{
			AnimationIn ();
		}
	}

	public void StartWiggling()
	{
		// Cancelling first keeps a second loop from running alongside the current one.
		LeanTween.cancel (gameObject);
		AnimationIn ();
	}

	public void StopWiggling()
	{
		LeanTween.cancel (gameObject);
	}

	protected virtual void AnimationIn()
	{
		// New targets are drawn each cycle, independently for each axis, so the stretch differs
		// every time.
		ScaleX = Random.Range (1.1f, 1.3f);
		ScaleY = Random.Range (1.1f, 1.3f);

		// UI elements use the RectTransform overload and get an elastic ease-out. Other objects
		// use LeanTween's default ease.
		if (transform is RectTransform)
		{
			TweenId = LeanTween.scale ((RectTransform)(gameObject.transform), new Vector3(ScaleX, ScaleY, 1f), Duration).setOnComplete (AnimationOut).setDelay (Delay).setEase (LeanTweenType.easeOutElastic).id;
		} else 
		{
			TweenId = LeanTween.scale (gameObject, new Vector3(ScaleX, ScaleY, 1f), Duration).setOnComplete (AnimationOut).setDelay (Delay).id;
		}
	}

	protected virtual void AnimationOut()
	{
		// A range of 1 to 1 always yields 1, the unscaled size.
		ScaleX = Random.Range (1f, 1f);
		ScaleY = Random.Range (1f, 1f);

		if (transform is RectTransform)
		{
			TweenId = LeanTween.scale ((RectTransform)(gameObject.transform), new Vector3(ScaleX, ScaleY, 1f), Duration).setOnComplete (AnimationIn).setDelay (Delay).id;
		} else 
		{
			TweenId = LeanTween.scale (gameObject, new Vector3(ScaleX, ScaleY, 1f), Duration).setOnComplete (AnimationIn).setDelay (Delay).id;
		}
	}

	void OnDestroy()
	{
		// Ends the loop so no completion callback starts a new tween on this object.
		LeanTween.cancel (gameObject);
	}
}
