/*
 * Pause dialogue in which each button sets its flag and closes. After the modal close completes,
 * one event is raised in the priority order Quit, then Restart, then Resume, and the GameObject is
 * destroyed. Closing by other means counts as Resume.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Mitatro;

public class GamePauseDialogue : DialogueBase
{
	public Button ResumeButton;
	public Button RestartButton;
	public Button QuitButton;

	public delegate void DiaspatchEvent(GamePauseDialogue dialogue);
	public event DiaspatchEvent ON_RESUME;
	public event DiaspatchEvent ON_RESTART;
	public event DiaspatchEvent ON_QUIT;

	private bool Resume;
	private bool Restart;
	private bool Quit;

	void Awake()
	{
		ResumeButton.onClick.AddListener(OnResume);
		RestartButton.onClick.AddListener(OnRestart);
		QuitButton.onClick.AddListener(OnQuit);
	}

	private void OnResume()
	{
		Resume = true;
		controller.close();
	}

	private void OnRestart()
	{
		Restart = true;
		controller.close();
	}

	private void OnQuit()
	{
		Quit = true;
		controller.close();
	}

	protected override void OnClose()
	{
		OnResume();
	}

	protected override void OnModalDialogueClosed ()
	{
		base.OnModalDialogueClosed ();

		try
		{
			// Listeners are removed here and again in OnDestroy; clearing a list that is already
			// empty has no effect.
			ResumeButton.onClick.RemoveAllListeners();
			RestartButton.onClick.RemoveAllListeners();
			QuitButton.onClick.RemoveAllListeners();

			// Only the first flag that is set, in this order, dispatches; if both Restart and Quit
			// are true, only ON_QUIT is raised.
			if(Quit && ON_QUIT != null)
			{
				ON_QUIT(this);
			}
			else if(Restart && ON_RESTART != null)
			{
				ON_RESTART(this);
			}
			else if(Resume && ON_RESUME != null)
			{
				ON_RESUME(this);
			}

			Destroy(gameObject);
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		ResumeButton.onClick.RemoveAllListeners();
		RestartButton.onClick.RemoveAllListeners();
		QuitButton.onClick.RemoveAllListeners();
	}
}
