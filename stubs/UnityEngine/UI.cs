// Stand-in for Unity's UI system (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and
// Canvas): graphics keep their colour, sprite and text; buttons call their listeners when invoked;
// a scroll rect reports its content's movement. Nothing is drawn and no pointer reaches the UI.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnDestroy() { }
	}

	public class EventSystem
	{
		private static readonly EventSystem instance = new EventSystem();

		public static EventSystem current { get { return instance; } }

		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : EventSystems.UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite;
		public Type type;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : EventSystems.UIBehaviour { }

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent clicked = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
	}

	// The viewport is the scroll rect's own rect; the content hangs from its top-left corner, so
	// scrolling moves the content left (x < 0) or up (y > 0). When the content has moved since the
	// last frame, onValueChanged reports the normalized position (x 0 at the start, y 1 at the top).
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : EventSystems.UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		private ScrollRectEvent valueChanged = new ScrollRectEvent();
		private Vector3 lastContentPosition;

		public ScrollRectEvent onValueChanged { get { return valueChanged; } set { valueChanged = value; } }

		public Vector2 normalizedPosition
		{
			get
			{
				Vector2 hidden = content.rect.size - ((RectTransform)transform).rect.size;
				Vector3 p = content.localPosition;
				return new Vector2(hidden.x > 0f ? -p.x / hidden.x : 0f, hidden.y > 0f ? 1f - p.y / hidden.y : 0f);
			}
		}

		private void Start()
		{
			if (content != null)
				lastContentPosition = content.localPosition;
		}

		private void Update()
		{
			if (content == null || content.localPosition == lastContentPosition)
				return;
			lastContentPosition = content.localPosition;
			valueChanged.Invoke(normalizedPosition);
		}
	}
}
