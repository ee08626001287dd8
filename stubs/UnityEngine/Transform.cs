// Stand-in for Unity's Transform and RectTransform: world position is the parent's world position
// plus the local position; rotation and scale are kept per object and not composed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null)
				p.children.Add(this);
			if (worldPositionStays)
				position = world;
			Host.RefreshActive(gameObject);
		}

		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// A root transform always reports 0 here and SetAsLastSibling leaves it alone, while Unity
		/// orders root objects within the scene.
		/// </summary>
		public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

		public void SetAsLastSibling()
		{
			if (parentTransform == null)
				return;
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		public void Translate(Vector3 translation) { position = position + translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		internal void MoveTo(Transform other)
		{
			other.localPosition = localPosition;
			other.localScale = localScale;
			other.localRotation = localRotation;
			other.parentTransform = parentTransform;
			if (parentTransform != null)
				parentTransform.children[parentTransform.children.IndexOf(this)] = other;
			other.children.AddRange(children);
			foreach (Transform child in children)
				child.parentTransform = other;
			children.Clear();
			destroyed = true;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			Vector3 p = position;
			fourCornersArray[0] = p + new Vector3(r.xMin * localScale.x, r.yMin * localScale.y, 0f);
			fourCornersArray[1] = p + new Vector3(r.xMin * localScale.x, r.yMax * localScale.y, 0f);
			fourCornersArray[2] = p + new Vector3(r.xMax * localScale.x, r.yMax * localScale.y, 0f);
			fourCornersArray[3] = p + new Vector3(r.xMax * localScale.x, r.yMin * localScale.y, 0f);
		}
	}
}
