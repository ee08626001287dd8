/*
 * Pulses a UI element by scaling its RectTransform up to ScaleUp and back down to ScaleDown, each
 * leg lasting Speed seconds, with each tween's completion callback starting the other leg.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashingText : MonoBehaviour {

	int tweenId;

	public bool AutoStart = true;
	//by default start automatically
	public float Speed = 0.3f;
	public float ScaleDown = 1f;
	public float ScaleUp = 1.3f;
	private void Start () {
		if(AutoStart) {
			StartFlashing ();
		}
	}

	public void StartFlashing() {
		FlashOut ();
	}

	public void StopFlashing() {
		if (tweenId != 0) {
      LeanTween.cancel(tweenId);
      tweenId = 0;
    }
	}

	private void FlashOut() {
		// tweenId always holds the leg now running, so StopFlashing can cancel it; the next leg
		// starts only from this leg's completion callback.
		tweenId = LeanTween.scale (GetComponent<RectTransform> (), new Vector3 (ScaleUp, ScaleUp, ScaleUp), Speed).setOnComplete (FlashIn).id;
	}

	private void FlashIn() {
		tweenId = LeanTween.scale (GetComponent<RectTransform> (), new Vector3 (ScaleDown, ScaleDown, ScaleDown), Speed).setOnComplete (FlashOut).id;
	}

  void OnDestroy ()
  {
    LeanTween.cancel (tweenId);
  }
}
