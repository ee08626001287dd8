/*
 * Plays sounds for an ice cube in response to its FreezingCollider. A bounce sound plays only when
 * the other collider is connected with physics on, or is a stack plate, and a freezing sound plays
 * when the collider freezes something. Subscriptions are made in Awake and removed in OnDestroy,
 * and sound failures are only logged.
 */
using UnityEngine;

public class IceCube : MonoBehaviour 
{
	protected FreezingCollider collider;
	protected string[] BouncedOffSounds = new string[] { "bouncer_02" };

	protected void Awake()
	{
		collider = GetComponent<FreezingCollider>();
		collider.ON_BOUNCED_OFF += OnColliderBouncedOff;
		collider.ON_FREEZE += OnColliderFreeze;
		collider.ON_DESTROY += OnColliderDestroy;
	}

	protected void OnColliderBouncedOff(ObjectsCollider objectCollider)
	{
		try
		{
			if((objectCollider.IsConnected && objectCollider.IsPhysicsEnabled) || objectCollider is SmightyStackPlateCollider)
			{
				// Only one bounce sound is listed, so the random index always resolves to 0.
				Mitatro.SoundManager.instance.Play(BouncedOffSounds[UnityEngine.Random.Range(0, BouncedOffSounds.Length)], 0, 0.5f);
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	protected void OnColliderFreeze(FreezingCollider freezer)
	{
		try
		{
			Mitatro.SoundManager.instance.Play("freezing");
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	protected void OnColliderDestroy(FreezingCollider freezer)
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
			collider.ON_BOUNCED_OFF -= OnColliderBouncedOff;
			collider.ON_FREEZE -= OnColliderFreeze;
			collider.ON_DESTROY -= OnColliderDestroy;
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}
}
