/*
 * Sets the main camera's orthographic size once at startup from the screen height in pixels.
 */
using UnityEngine;

namespace Mitatro
{
	public class CameraOptimizer : MonoBehaviour
	{
		public const float originalScreenW = 1536f;
		public const float originalScreenH = 2048f;

		private float screenWidth;
		private float screenHeight;

		void Start()
		{
			screenHeight = Screen.height;
			screenWidth = Screen.width;

			Debug.Log ("Cammera Height - " + Camera.main.pixelHeight);
			Debug.Log ("Cammera Width - " + Camera.main.pixelWidth);

			// For screens shorter than 2048 pixels, f is half the shortfall in hundreds. For
			// example, height 1920 gives f 0.64 and size 10.24 + 4.8 = 15.04. Taller screens get
			// 10.24.
			if (screenHeight < originalScreenH) {
				float c = 10.24f;
				float f = (CameraOptimizer.originalScreenH - screenHeight) / 100f / 2f;

				Camera.main.orthographicSize = (c) + ((c - f) / 2f);

			} else {
				Camera.main.orthographicSize = 10.24f;
			}
		}
	}
}
