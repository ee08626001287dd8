/*
 * Contract for a list item object: set-only data and active flag, read-write index.
 */
using UnityEngine;

namespace Mitatro
{
	public interface IListViewRenderer
	{
		bool IsActive { set; }
		int Index { get; set; }
		object ListItemData { set; }
		GameObject gameObject { get; }
	}
}
