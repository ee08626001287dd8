/*
 * Runs a persistent singleton, created on demand by Instance or taken from the first one to wake.
 * Each frame it polls input and raycasts the pointer's world position against 2D colliders. One
 * input kind is handled per frame, in this order: touch, then Escape, then mouse release. It also
 * exposes queries for whether the pointer is over UI and whether a touch or the left button is
 * active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Mitatro
{
  /// <summary>
  /// Reports the scene object under the first touch, or under the mouse when its button is released,
  /// through static events.
  /// </summary>
  public class TouchDetector : MonoBehaviour
  {
    public delegate void GameObjectDispatcher(GameObject go);
    public delegate void EmptyDispatcher();

    public static event GameObjectDispatcher OnTouchBegan;
    public static event GameObjectDispatcher OnTouchMoved;
    public static event GameObjectDispatcher OnTouchEnded;
    public static event GameObjectDispatcher OnTouchCanceled;
    public static event EmptyDispatcher OnKeyEscape;

    protected static TouchDetector instance;

    /// <summary>
    /// AddComponent runs Awake, which sets instance first, so the assignment that follows stores
    /// the same component.
    /// </summary>
    public static TouchDetector Instance
    {
      get
      {
        if(instance == null)
        {
          GameObject go = new GameObject("TouchDetector");

          instance = go.AddComponent<TouchDetector>();
          DontDestroyOnLoad(go);
        }

        return instance;
      }
    }

    public bool IsTouchingUI
    {
      get {
        // With touches present only the first finger is checked; otherwise the mouse pointer is
        // tested. EventSystem.current is used directly, so an EventSystem must exist.
        if (Input.touchCount > 0)
        {
          if (EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId))
          {
            return true;
          }

          return false;
        } 
        else
        {
          return EventSystem.current.IsPointerOverGameObject ();
        }
      }
    }

    public bool ActiveInput
    {
      get
      {
        if (Input.touchCount > 0)
        {
          return true;
        }
        else if(Input.GetMouseButton(0))
        {
          return true;
        }

        return false;
      }
    }

    private void Awake()
    {
      if (instance == null)
      {
        instance = this;
        DontDestroyOnLoad(gameObject);
      }
      else if (instance != this)
      {
        Destroy(gameObject);
      }
    }

    private void Update()
    {
      if (Input.touchCount > 0)
      {
        Vector2 touchPosition = Input.GetTouch(0).position;
        Vector3 wp = Camera.main.ScreenToWorldPoint(touchPosition);
        // Only x and y are kept because Physics2D works in the plane; a zero direction turns the
        // raycast into a point test, so a hit means a collider contains the touch.
        Vector2 touchPos = new Vector2(wp.x, wp.y);

        RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);

        if(hit.collider != null)
        {
          // A touch over no collider raises nothing, not even Ended or Canceled.
          switch(Input.GetTouch(0).phase)
          {
          case TouchPhase.Began:
            if(OnTouchBegan != null) OnTouchBegan(hit.collider.gameObject);
            break;
          case TouchPhase.Moved:
            if(OnTouchMoved != null) OnTouchMoved(hit.collider.gameObject);
            break;
          case TouchPhase.Ended:
            if(OnTouchEnded != null) OnTouchEnded(hit.collider.gameObject);
            break;
          case TouchPhase.Canceled:
            if(OnTouchCanceled != null) OnTouchCanceled(hit.collider.gameObject);
            break;
          }
        }
      }
      else if (Input.GetKeyDown (KeyCode.Escape))
      {
        if (OnKeyEscape != null)
          OnKeyEscape ();
      }
      else if (Input.GetMouseButtonUp(0))
      {
        Vector3 mousePosition = Input.mousePosition;
        Vector3 wp = Camera.main.ScreenToWorldPoint(mousePosition);

        Vector2 mousePos = new Vector2(wp.x, wp.y);

        RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero);

        if(hit.collider != null)
        {
          if(OnTouchEnded != null) OnTouchEnded(hit.collider.gameObject);
        }
      }
    }
  }
}
