/*
 * Arranges this object's direct children once, at Start, into a grid of cols columns centred on
 * the parent's local origin, with each cell as large as the biggest child. With scaleToFit, cells
 * and children are scaled uniformly so that the grid fits the parent rect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Mitatro
{
  public class GridLayout: MonoBehaviour
  {
    public int cols;
    public bool scaleToFit;

    private void Start()
    {
      UpdatePositions();
    }

    private void UpdatePositions()
    {
      ArrayList positions = new ArrayList();

      Vector2 dimension = new Vector2();

      int i = 0;

      foreach(RectTransform child in transform)
      {
        if(child.rect.width   > dimension.x) dimension.x = child.rect.width;
        if(child.rect.height  > dimension.y) dimension.y = child.rect.height;

        positions.Add(child);
      }

      int rows = (int) Mathf.Ceil((float)positions.Count / (float)cols);

      float minScale = 1f;

      if(scaleToFit)
      {
        // With a single row, the width is shared among the children present rather than among
        // cols, so 2 children in a 4-column grid each get half the parent width.
        float minScaleX = rows > 1 ? ((RectTransform)transform).rect.width  / cols                  / dimension.x : ((RectTransform)transform).rect.width  / positions.Count / dimension.x;
        float minScaleY =            ((RectTransform)transform).rect.height / rows / dimension.y;

        minScale = Mathf.Min(minScaleX, minScaleY);

        dimension.x *= minScale;
        dimension.y *= minScale;
      }

      // Rows go downward from rowStartY, so 3 rows of height 100 have centres at 100, 0 and -100;
      // sx centres each row on its own child count.
      float rowStartY = rows > 1 ? dimension.y * rows / 2 - dimension.y/2 : 0;

      for(int row = 0; row < rows; ++row)
      {
        ArrayList _row = new ArrayList();

        for(var c = 0; c < cols; ++c)
        {
          if(i < positions.Count)
          {
            _row.Add(positions[i]);
            ++i;
          }
          else
          {
            break;
          }
        }

        float sx = -(dimension.x * _row.Count / 2 - dimension.x/2);

        for(int cell = 0; cell < _row.Count; ++cell)
        {
          RectTransform child = (RectTransform) _row[cell];

          child.localPosition = new Vector3(sx + cell * dimension.x,
                                            rowStartY - row * dimension.y);
          child.localScale = new Vector3(minScale, minScale, minScale);
        }
      }
    }
  }
}
