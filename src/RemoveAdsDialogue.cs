/*
 * Dialogue asking whether to remove ads. Yes raises ON_YES and leaves the dialogue open. No, or
 * closing it, first asks the controller to close and then raises ON_NO.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Mitatro;

public class RemoveAdsDialogue : DialogueBase
{
	public Button YesButton;
	public Button NoButton;

	public delegate void DiaspatchEvent(RemoveAdsDialogue dispatcher);
	public event DiaspatchEvent ON_YES;
	public event DiaspatchEvent ON_NO;

	void Awake()
	{
		YesButton.onClick.AddListener(OnYes);
		NoButton.onClick.AddListener(OnNo);
	}

	private void OnYes()
	{
		if(ON_YES != null)
		{
			ON_YES(this);
		}
	}

	private void OnNo()
	{
		controller.close();

		if(ON_NO != null)
		{
			ON_NO(this);
		}
	}

	protected override void OnClose()
	{
		OnNo();
	}

	void OnDestroy()
	{
		YesButton.onClick.RemoveAllListeners();
		NoButton.onClick.RemoveAllListeners();
	}
}
