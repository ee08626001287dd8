/*
 * Stacks this object's children in order, placing each at the running sum of earlier heights going
 * down or up, then sets the parent's height to their total.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mitatro
{
  public class VerticalLayout: MonoBehaviour
  {
    public enum VerticalLayoutDirection
    {
      TOP_TO_BOTTOM = 1,
      BOTTOM_TO_TOP = 2
    }

    public VerticalLayoutDirection _direction;

    private bool isRunning;

    public VerticalLayoutDirection direction
    {
      get
      {
        return _direction;
      }

      set
      {
        _direction = value;

        // Before Start has run, the setter only stores the value, and Start then does the first
        // layout.
        if (isRunning) {
          UpdatePositions ();
        }
      }
    }

    private void Start()
    {
      isRunning = true;
      UpdatePositions();
    }

    public void UpdatePositions()
    {
      if (transform.childCount == 0) {
        return;
      }

      RectTransform parent = (RectTransform)transform;
      float height = 0;
      float parentHeight = 0;

      foreach (RectTransform child in transform) {
        // Example: heights 50 and 30 laid out top to bottom give y values 0 and -50 and a parent
        // height of 80.
        child.localPosition = new Vector3 (child.localPosition.x, height, child.localPosition.z);

        if (_direction == VerticalLayoutDirection.TOP_TO_BOTTOM) {
          height -= child.rect.height;
        } else {
          height += child.rect.height;
        }

        parentHeight += child.rect.height;
      }

      parent.sizeDelta = new Vector2 (parent.sizeDelta.x, parentHeight);
    }
  }
}
