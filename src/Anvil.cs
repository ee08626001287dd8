/*
 * Plays sounds for an anvil in response to events from the KillerCollider on the same GameObject.
 * Handlers are subscribed in Awake and removed in OnDestroy. A bounce makes a sound only when the
 * other collider is connected with physics on, or is a stack plate. A kill plays an impact sound,
 * and any sound failure is only logged.
 */
using UnityEngine;

public class Anvil : MonoBehaviour 
{
	protected KillerCollider collider;

	protected GameObject ConnectedSmightyEffect;
	protected GameObject BouncedOffSmightyEffect;
	protected bool started;
	protected bool drawn;
	protected Coroutine CoroutineDraw;
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so with one entry the pick is always
	/// index 0; more entries widen the choice.
	/// </summary>
	protected string[] BouncedOffSounds = new string[] { "bounceoff_increased_speed" };

	protected void Awake()
	{
		collider = GetComponent<KillerCollider>();

		collider.ON_DESTROY += OnColliderDestroy;
		collider.ON_BOUNCED_OFF += OnColliderBouncedOff;
		collider.ON_KILL += OnColliderKill;
	}

	protected void OnColliderBouncedOff(ObjectsCollider objectCollider)
	{
		try
		{
			if((objectCollider.IsConnected && objectCollider.IsPhysicsEnabled) || objectCollider is SmightyStackPlateCollider)
			{
				Mitatro.SoundManager.instance.Play(BouncedOffSounds[UnityEngine.Random.Range(0, BouncedOffSounds.Length)], 0, 0.5f);
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	protected void OnColliderKill(KillerCollider killer)
	{
		try
		{
			Mitatro.SoundManager.instance.Play("impact");
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	protected void OnColliderDestroy(KillerCollider killer)
	{
		try
		{
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	void OnDestroy()
	{
		try
		{
			collider.ON_DESTROY -= OnColliderDestroy;
			collider.ON_BOUNCED_OFF -= OnColliderBouncedOff;
			collider.ON_KILL -= OnColliderKill;
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}
}
