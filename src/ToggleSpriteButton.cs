/*
 * Flips a boolean on each click of the Button and shows OnSprite or OffSprite on the background
 * Image to match, then raises ON_CLICK with itself.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class ToggleSpriteButton : MonoBehaviour {

	public Sprite OnSprite;
	public Sprite OffSprite;
	public Button button;
	public Image background;
	
	public delegate void DispatchEvent(ToggleSpriteButton dispatcher);
	public event DispatchEvent ON_CLICK;

	/// <summary>
	/// Starts true, but no sprite is set until Condition is first assigned or the button is
	/// clicked.
	/// </summary>
	private bool condition = true;
	
	public bool Condition {get{return condition;}
		set{ 
			condition = value;
			background.sprite = condition ? OnSprite : OffSprite;
		}
	}

	void Awake()
	{
		this.button.onClick.AddListener(onClick);
	}

	private void onClick()
	{
		this.Condition = !this.condition;
		if (ON_CLICK != null) ON_CLICK(this);

	}
	
}
