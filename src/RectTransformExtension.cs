/*
 * Measures a RectTransform's size in world units from its corners. Combined with an orthographic
 * camera's view height, it finds y values that put the rect just past the top or bottom edge of
 * the view.
 */
using UnityEngine;

public static class RectTransformExtension
{
	/// <summary>
	/// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so width comes from
	/// corners 0 and 3 and height from corners 0 and 1. For an unflipped rect, each sign case gives
	/// right minus left. For example, x0 = -2 and x3 = 3 fall in the mixed case: 2 + 3 = 5.
	/// </summary>
	public static Vector2 GetSizeInWorldUnits(this RectTransform rt)
	{
		Vector2 result = new Vector2();
		Vector3[] worldCorners = new Vector3[4];
		rt.GetWorldCorners(worldCorners);
		if (worldCorners[0].x < 0f && worldCorners[3].x < 0f)
		{
			result.x = Mathf.Abs(worldCorners[0].x) - Mathf.Abs(worldCorners[3].x);
		}
		else if (worldCorners[0].x > 0f && worldCorners[3].x > 0f)
		{
			result.x = Mathf.Abs(worldCorners[3].x) - Mathf.Abs(worldCorners[0].x);
		}
		else
		{
			result.x = Mathf.Abs(worldCorners[0].x) + Mathf.Abs(worldCorners[3].x);
		}

		if (worldCorners[0].y < 0f && worldCorners[1].y < 0f)
		{
			result.y = Mathf.Abs(worldCorners[0].y) - Mathf.Abs(worldCorners[1].y);
		}
		else if (worldCorners[0].y > 0f && worldCorners[1].y > 0f)
		{
			result.y = Mathf.Abs(worldCorners[1].y) - Mathf.Abs(worldCorners[0].y);
		}
		else
		{
			result.y = Mathf.Abs(worldCorners[0].y) + Mathf.Abs(worldCorners[1].y);
		}

		return result;
	}

	public static float GetMinTopOffScreenPosition(this RectTransform rt, Camera camera)
	{
		Bounds bounds = camera.OrthographicBounds ();

		Vector2 unitsSize = rt.GetSizeInWorldUnits ();

		// Adds half the view height to the part of the rect below its pivot. For a view 20 tall
		// and a rect 4 tall with pivot 0.5, this gives 10 + 2 = 12. The camera position is not
		// added.
		float result = (bounds.size.y / 2) + (unitsSize.y * rt.pivot.y);

		return result;
	}

	public static float GetMinBottomOffScreenPosition(this RectTransform rt, Camera camera)
	{
		Bounds bounds = camera.OrthographicBounds ();

		Vector2 unitsSize = rt.GetSizeInWorldUnits ();

		// Mirrors the top case using the part of the rect above the pivot. With the same numbers
		// it gives -10 - 2 = -12.
		float result = (-bounds.size.y / 2) - (unitsSize.y * (1 - rt.pivot.y));

		return result;
	}
}
