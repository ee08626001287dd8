/*
 * Draws a Smighty character from its data and plays effects and sounds driven by its
 * SmightyCharacterCollider. Once Start has run, assigning data asks AssetsPreloader to load it.
 * The load callback restarts a Draw coroutine that applies one body part per frame through the
 * inherited parts lookup, and adds a golden falling effect for id 0. Effects are created from
 * Resources on first use and reused afterwards.
 */
using UnityEngine;
using System.Collections;

public class SmightyCharacter : Character 
{
	public delegate void StateAnimationComplete(SmightyCharacter character);
	public event StateAnimationComplete OnStateAnimationComplete;

	public delegate void StateAnimationStart(SmightyCharacter character);
	public event StateAnimationStart OnStateAnimationStart;

	public SpriteRenderer IceCube;

	protected Smighty _data;

	/// <summary>
	/// The setter starts a load only after Start has run; a value set earlier waits in _data until
	/// Start loads it.
	/// </summary>
	public Smighty data
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
			if(started)
			{
				LoadSmighty();
			}
		}
	}

	protected SmightyCharacterCollider collider;
	protected GameObject ConnectedSmightyEffect;
	protected GameObject ConnectedGoldenSmightyEffect;
	protected GameObject BouncedOffSmightyEffect;
	protected GameObject GoldenSmightyEffect;
	protected bool started;
	protected bool drawn;
	protected Coroutine CoroutineDraw;
	protected string[] BouncedOffSounds = new string[] { "bouncer_03" };

	private GameObject FreezeEffect;

	protected override void Awake()
	{
		base.Awake();

		collider = GetComponent<SmightyCharacterCollider>();
		collider.ON_CONNECTED += OnColliderConnected;
		collider.ON_BOUNCED_OFF += OnColliderBouncedOff;
		collider.ON_DESTROY += OnColliderDestroy;
	}

	protected virtual void Start()
	{
		started = true;

		// Reassigning through the property now that started is true triggers the deferred load.
		if(_data != null)
		{
			data = _data;
		}
	}

	/// <summary>
	/// Hooks for subclasses that Draw calls at its start, after each part including the face, and
	/// at its end.
	/// </summary>
	protected virtual void onStartDraw()
	{
		
	}

	protected virtual void onCompleteDraw()
	{
		
	}

	protected virtual void onCompletePartDraw(SpriteRenderer spriteRenderer)
	{
		
	}

	private IEnumerator Draw()
	{
		// Yielding a plain value waits one frame, so drawing begins on the next frame and each
		// part below lands on its own frame.
		yield return false;

		onStartDraw();

		face.gameObject.SetActive(true);
		onCompletePartDraw(face);

		for(int i = 0; i < _data.character.Length; i++)
		{
			try
			{
				// A part type missing from partsMap yields null, so setting its sprite throws; the
				// catch logs it and the loop goes on to the next part.
				SpriteRenderer part = (SpriteRenderer)partsMap[_data.character[i].type];
				part.sprite = _data.character[i].sprite;
				Vector3 localPosition = new Vector3();
				// x and y are fractions of the sprite size measured against its center. A
				// 2-unit-wide sprite with x = 0.25 gives 2 × (0.5 − 0.25) = 0.5, and x = 0.5
				// centers it.
				localPosition.x = _data.character[i].sprite.bounds.size.x * (0.5f - _data.character[i].x);
				localPosition.y = _data.character[i].sprite.bounds.size.y * (0.5f - _data.character[i].y);
				part.transform.localPosition = localPosition;
				onCompletePartDraw(part);
			}
			catch(System.Exception ex)
			{
				Debug.Log(ex);
			}

			yield return false;
		}

		// Id 0 marks the golden variant here and in OnColliderConnected; its falling effect keeps
		// playing until the character connects.
		if(data.id == 0)
		{
			if(GoldenSmightyEffect == null)
			{
				GoldenSmightyEffect = Instantiate(Resources.Load<GameObject>("GoldenSmightyFallingEffect"));
			}

			GoldenSmightyEffect.transform.SetParent(transform, false);
			GoldenSmightyEffect.transform.localPosition = new Vector3(0f, collider.GetComponent<BoxCollider2D>().offset.y, 0f);

			ParticleSystem[] particles = GoldenSmightyEffect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Play();
			}
		}

		onCompleteDraw();

		drawn = true;

		yield return true;
	}

	protected void LoadSmighty()
	{
		AssetsPreloader.Instance.preloadSmighty(data, onSmightyLoaded);
	}

	protected virtual void onSmightyLoaded(Smighty smighty)
	{
		// If data was reassigned before this load finished, smighty no longer matches _data and
		// the result is ignored; a match stops any running Draw before starting a new one.
		if(smighty == _data)
		{
			try
			{
				if(CoroutineDraw != null)
				{
					StopCoroutine(CoroutineDraw);
				}

				CoroutineDraw = StartCoroutine(Draw());
			}
			catch(System.Exception ex)
			{
				Debug.LogError(ex);
			}
		}
	}

	protected void OnColliderConnected(SmightyCharacterCollider smighty)
	{
		try
		{
			 GameObject EffectPrefab = null;

			// Non-zero ids get the regular connect effect and landing sound, and id 0 gets the
			// golden ones. Each effect object is created once and then re-parented to this
			// character at the collider's vertical offset on every connect.
			if(data.id != 0)
			{
				if(ConnectedSmightyEffect == null)
				{
					ConnectedSmightyEffect = Instantiate(Resources.Load<GameObject>("ConnectedSmightyEffect"));
				}

				EffectPrefab = ConnectedSmightyEffect;

				Mitatro.SoundManager.instance.Play("lands_on_stack");
			}
			else
			{
				if(ConnectedGoldenSmightyEffect == null)
				{
					ConnectedGoldenSmightyEffect = Instantiate(Resources.Load<GameObject>("ConnectedGoldenSmightyEffect"));
				}

				EffectPrefab = ConnectedGoldenSmightyEffect;

				Mitatro.SoundManager.instance.Play("bonus.goldsmighty");
			}

			EffectPrefab.transform.SetParent(transform, false);
			EffectPrefab.transform.localPosition = new Vector3(0f, collider.GetComponent<BoxCollider2D>().offset.y, 0f);

			ParticleSystem[] particles = EffectPrefab.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Play();
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}

		try
		{
			// Landing ends the golden falling effect that Draw started; for other characters it is
			// null and is skipped.
			if(GoldenSmightyEffect != null)
			{
				ParticleSystem[] particles = GoldenSmightyEffect.GetComponentsInChildren<ParticleSystem>();
				for(int i = 0; i < particles.Length; i++)
				{
					particles[i].Stop();
				}
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	protected void OnColliderBouncedOff(ObjectsCollider objectCollider)
	{
		try
		{
			// Unlike Anvil and IceCube, the connected test reads this character's own collider; a
			// frozen physics object or a stack plate also qualifies.
			if((collider.IsConnected && objectCollider.IsPhysicsEnabled) 
				|| (objectCollider.IsPhysicsEnabled && objectCollider.IsFreezed) 
				|| objectCollider is SmightyStackPlateCollider)
			{
				// The sound plays only against another Smighty or a plate, but the visual effect
				// plays on every qualifying bounce.
				if(objectCollider.Type == ObjectsCollider.ColliderType.SMIGHTY || objectCollider.Type == ObjectsCollider.ColliderType.PLATE)
				{
					Mitatro.SoundManager.instance.Play(BouncedOffSounds[UnityEngine.Random.Range(0, BouncedOffSounds.Length)], 0, 0.8f);
				}

				PlayBouncedOffEffect();
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	protected void OnColliderDestroy(SmightyCharacterCollider smighty)
	{
		// Each cleanup step has its own try, so an effect that was never created, and is still
		// null, cannot stop the later steps.
		try
		{
			IceCube.enabled = false;
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
		try
		{
			ParticleSystem[] particles = ConnectedSmightyEffect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Stop();
			}
		}
		catch(System.Exception)
		{
		}
		try
		{
			ParticleSystem[] particles = BouncedOffSmightyEffect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Stop();
			}
		}
		catch(System.Exception)
		{
		}
		try
		{
			ParticleSystem[] particles = GoldenSmightyEffect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Stop();
			}
		}
		catch(System.Exception)
		{
		}
	}

	void OnDestroy()
	{
		try
		{
			collider.ON_CONNECTED -= OnColliderConnected;
			collider.ON_BOUNCED_OFF -= OnColliderBouncedOff;
			collider.ON_DESTROY -= OnColliderDestroy;
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	public void Freeze()
	{
		try
		{
			IceCube.enabled = true;
			// The freeze effect is created and positioned only once; later calls just replay its
			// particles.
			if(FreezeEffect == null)
			{
				FreezeEffect = Instantiate(Resources.Load<GameObject>("FreezeSmightyEffect"));
				FreezeEffect.transform.SetParent(transform, false);
				FreezeEffect.transform.localPosition = new Vector3(0f, collider.GetComponent<BoxCollider2D>().offset.y, 0f);
			}
			
			ParticleSystem[] particles = FreezeEffect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Play();
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	public void UnFreeze()
	{
		try
		{
			// The ice sprite is hidden before FreezeEffect is read, so if Freeze never ran, the
			// null reference throws only after hiding and is then logged.
			IceCube.enabled = false;
			ParticleSystem[] particles = FreezeEffect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Stop();
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

	public void PlayBouncedOffEffect()
	{
		try
		{
			if(BouncedOffSmightyEffect == null)
			{
				BouncedOffSmightyEffect = Instantiate(Resources.Load<GameObject>("BouncedOfSmightyEffect"));
			}

			BouncedOffSmightyEffect.transform.SetParent(transform, false);
			BouncedOffSmightyEffect.transform.localPosition = new Vector3(0f, collider.GetComponent<BoxCollider2D>().offset.y, 0f);

			ParticleSystem[] particles = BouncedOffSmightyEffect.GetComponentsInChildren<ParticleSystem>();
			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].Play();
			}
		}
		catch(System.Exception ex)
		{
			Debug.Log(ex);
		}
	}

}
