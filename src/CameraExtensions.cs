/*
 * Builds a world-space box for an orthographic camera's view: centred on the camera, 2 ×
 * orthographicSize tall, height × pixel aspect wide, zero deep.
 */
using UnityEngine;

public static class CameraExtensions
{
	public static Bounds OrthographicBounds(this Camera camera)
	{
		float screenAspect = (float)camera.pixelWidth / (float)camera.pixelHeight;
		float cameraHeight = camera.orthographicSize * 2;
		Bounds bounds = new Bounds(
			camera.transform.position, 
			new Vector3(cameraHeight * screenAspect, cameraHeight, 0));
		return bounds;
	}
}
