/*
 * Moves the plate sideways from player input while UpdateInput is true. It either eases toward the
 * pointer's world x or moves by device tilt when the player's data selects the accelerometer.
 * Awake marks it as the plate collider type and lets it accept a connection.
 */
using UnityEngine;
using Mitatro;

public class SmightyStackPlateCollider : ObjectsCollider {
	
	public bool UpdateInput = false;
	protected Vector3 LastInput;

	void Awake () {
		this.ObjectsColliderType = ObjectsCollider.ColliderType.PLATE;
		this.AcceptConnection = true;
	}

	void Update () {
		// Input is ignored while touching UI. In pointer mode, it is also ignored when no input is
		// active.
		if (!UpdateInput || TouchDetector.Instance.IsTouchingUI || (!TouchDetector.Instance.ActiveInput && !Data.getInstance().playerData.useAccelerometer)) {
			return;
		}

		if (!Data.getInstance().playerData.useAccelerometer) {
			Vector3 movePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (transform.position.x != movePos.x) {
				MoveObject(new Vector3(movePos.x, transform.position.y, transform.position.z));
			}
		} else {
			this.AccelerometerMove();
		}
	}

	private void MoveObject(Vector3 position) {
		// Each frame the plate covers 30% of the remaining distance, so it eases toward the
		// pointer.
		transform.position = Vector3.Lerp(transform.position, position, 0.3f);
	}

	private void AccelerometerMove() {
		float maxPos = (Camera.main.orthographicSize * Camera.main.aspect * 0.5f) + this.GetComponent<BoxCollider2D>().size.x;
		float move = Input.acceleration.x * Time.smoothDeltaTime * 20;
		// The tilt step is applied only when the new x stays strictly within ±maxPos; otherwise
		// that frame's step is dropped rather than clamped.
		if (transform.position.x + move > -maxPos) {
			if (transform.position.x + move < maxPos) {
				this.transform.Translate(move, 0, 0);
			}
		}
		Debug.Log("Input.acceleration.x - " + Input.acceleration.x.ToString());
		Debug.Log("move - " + move.ToString());
		Debug.Log("maxPos - " + maxPos.ToString());
	}
}
