// Stand-in for TextMesh Pro (TMPro): a UI text graphic and a world-space text component that keep
// their text and look; nothing is rendered.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { Left, Center, Right }

	public class TextMeshProUGUI : Graphic
	{
		public string text = "";
		public Material fontMaterial;
	}

	public class TextMeshPro : MonoBehaviour
	{
		public string text = "";
		public float fontSize = 36f;
		public TextAlignmentOptions alignment;
		public Color color = Color.white;
	}
}
