/*
 * Yes/No confirmation dialogue. Each path records Condition and closes, and after the modal close
 * finishes Condition decides whether ON_YES or ON_NO is raised. Closing by other means counts as
 * No.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Mitatro;

public class QuitGameDialogue : DialogueBase
{
	public Button YesButton;
	public Button NoButton;

	public delegate void DiaspatchEvent(QuitGameDialogue dispatcher);
	public event DiaspatchEvent ON_YES;
	public event DiaspatchEvent ON_NO;

	/// <summary>
	/// Starts false, so any close that never passed through OnYes ends in ON_NO.
	/// </summary>
	protected bool Condition;

	void Awake()
	{
		YesButton.onClick.AddListener(OnYes);
		NoButton.onClick.AddListener(OnNo);
	}

	private void OnYes()
	{
		Condition = true;
		controller.close();
	}

	private void OnNo()
	{
		Condition = false;
		controller.close();
	}

	protected override void OnClose()
	{
		Condition = false;
		controller.close();
	}

	protected override void OnModalDialogueClosed()
	{
		if(Condition)
		{
			if(ON_YES != null)
			{
				ON_YES(this);
			}
		}
		else
		{
			if(ON_NO != null)
			{
				ON_NO(this);
			}
		}
	}

	void OnDestroy()
	{
		YesButton.onClick.RemoveAllListeners();
		NoButton.onClick.RemoveAllListeners();
	}
}
