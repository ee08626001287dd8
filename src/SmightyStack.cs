/*
 * Keeps a tower of character colliders standing on a movable plate and reacts to the objects the
 * spawner creates. The spawner's events hook up each new character, freezer and killer. A
 * connected character is added to the top of the list, and once the list grows past StackHeight
 * the bottom one is destroyed and the next one is connected to the plate. A freezer freezes every
 * character and starts a five-second timer coroutine that unfreezes them. A killer takes a life
 * and then either raises game over or runs a coroutine that knocks the top characters off and
 * rebuilds the tower from the player's saved list. Awake must run before any spawn event, because
 * it creates the list and subscribes to the spawner.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

public class SmightyStack : MonoBehaviour {

	public SmightyStackPlateCollider StackHolder;
	public SmightySpawner Spawner;

	/// <summary>
	/// Maximum number of characters in the tower. Kill refills up to this count, and
	/// UpdateStackHolderPosition compares against it to lower the plate.
	/// </summary>
	public int StackHeight = 7;
	/// <summary>
	/// Number of characters one killer removes from the top, capped at the current tower size.
	/// </summary>
	public int KillForce = 3;
	/// <summary>
	/// When true, Kill also removes the last entry of the player's saved list for each removed
	/// character and raises ON_REMOVED.
	/// </summary>
	public bool UpdatePlayerData = false;

	public List<SmightyCharacterCollider> SmightyCharacterColliders {
		get {
			return this.SmightyColliders;
		}
	}

	/// <summary>
	/// Ordered bottom to top: index 0 sits on the plate, and only the last entry is left accepting
	/// new connections.
	/// </summary>
	protected List<SmightyCharacterCollider> SmightyColliders;
	protected Coroutine FreezeCoroutine;
	/// <summary>
	/// Plate position recorded in Awake; UpdateStackHolderPosition measures its offsets from this y
	/// value.
	/// </summary>
	protected Vector3 StackInitPosition;

	protected Data data;

	protected bool IsFreezed;

	public delegate void Generic();
	public event Generic ON_GAMEOVER;
	public event Generic ON_KILL;
	public event Generic ON_FREEZE;
	public event Generic ON_UNFREEZE;

	public delegate void Added(SmightyCharacterCollider smighty);
	public event Added ON_ADDED;
	public delegate void Removed(SmightyCharacterCollider smighty);
	public event Removed ON_REMOVED;

	public void FreezeStack() {
		this.FreezeStack(true);
	}

	public void FreezeStack(bool autoUnfreeze) {
		try {
			// Stopping a running timer first makes a second freeze restart the five-second
			// countdown, so the earlier timer cannot unfreeze the stack early.
			if (this.FreezeCoroutine != null) {
				this.StopCoroutine(this.FreezeCoroutine);
			}

			for (int i = 0; i < this.SmightyColliders.Count; i++) {
				this.SmightyColliders[i].IsFreezed = true;
				this.SmightyColliders[i].GetComponent<SmightyCharacter>().Freeze();
			}
			if (autoUnfreeze) {
				this.FreezeCoroutine = StartCoroutine(this.Timer(5.0f, this.UnFreezeStack));
			}
			// Kill reads this flag so that characters spawned during a freeze are frozen too.
			this.IsFreezed = true;
			if (this.ON_FREEZE != null) {
				this.ON_FREEZE();
			}	
		} catch(System.Exception e) {
			Debug.Log(e);
		}
	}

	public void UnFreezeStack() {
		try {
			for (int i = 0; i < this.SmightyColliders.Count; i++) {
				this.SmightyColliders[i].IsFreezed = false;
				this.SmightyColliders[i].GetComponent<SmightyCharacter>().UnFreeze();
			}
			// Clearing the handle keeps a later FreezeStack from stopping a coroutine that has
			// already finished.
			this.FreezeCoroutine = null;
			this.IsFreezed = false;
			if (this.ON_UNFREEZE != null) {
				this.ON_UNFREEZE();
			}
		} catch(System.Exception e) {
			Debug.Log(e);
		}
	}

	private void Awake() {
		try {
			this.SmightyColliders = new List<SmightyCharacterCollider>();

			this.StackInitPosition = this.StackHolder.transform.position;
		
			this.data = Data.getInstance();

			this.AddEventListeners();
		} catch(System.Exception e) {
			Debug.Log(e);	
		}
	}

	private void AddEventListeners() {		
		this.Spawner.ON_SMIGHTY_SPAWN += this.OnSmightySpawn;
		this.Spawner.ON_FREEZER_SPAWN += this.OnFreezerSpawn;
		this.Spawner.ON_KILLER_SPAWN += this.OnKillerSpawn;
	}

	private void RemoveEventListeners() {		
		this.Spawner.ON_SMIGHTY_SPAWN -= this.OnSmightySpawn;
		this.Spawner.ON_FREEZER_SPAWN -= this.OnFreezerSpawn;
		this.Spawner.ON_KILLER_SPAWN -= this.OnKillerSpawn;
	}

	//
	//  SMIGHTY
	//
	private void OnSmightySpawn(SmightyCharacterCollider smighty) {
		try {
			smighty.ON_CONNECTED += this.OnSmightyConnected;
			smighty.ON_DESTROY += this.OnSmightyDestroy;
		}catch (System.Exception e) {
			Debug.Log(e);
		}
	}

	/// <summary>
	/// Example with StackHeight 7: when an eighth character connects, the count is 8, which is
	/// greater than 7. The bottom character gets its collider and motors disabled, is destroyed and
	/// removed, and the former second character is connected directly to the plate.
	/// </summary>
	private void OnSmightyConnected(SmightyCharacterCollider smighty) {
		try {
			this.SmightyColliders.Add(smighty);

			// This runs before the trim, so with 8 characters the number of free slots is -1 and
			// the lowest plate position is used.
			this.UpdateStackHolderPosition();

			if (this.SmightyColliders.Count > StackHeight) {				
				this.SmightyColliders[0].gameObject.GetComponent<BoxCollider2D>().enabled = false;
				this.SmightyColliders[0].LeftMotor.enabled = false;
				this.SmightyColliders[0].RightMotor.enabled = false;
				this.SmightyColliders[0].Destroy();
				this.SmightyColliders.RemoveAt(0);
				this.SmightyColliders[0].ConnectCollider(this.StackHolder);	
			}

			if (this.ON_ADDED != null) {
				ON_ADDED(smighty);
			}	
		}catch (System.Exception e) {
			Debug.Log(e);
		}
	}

	private void OnSmightyDestroy(SmightyCharacterCollider smighty) {
		try {
			smighty.ON_CONNECTED -= this.OnSmightyConnected;
			smighty.ON_DESTROY -= this.OnSmightyDestroy;
		}catch (System.Exception e) {
			Debug.Log(e);
		}
	}

	/// <summary>
	/// s is the number of free slots. With StackHeight 7: 7 or more characters lower the plate by
	/// its renderer height plus the bottom character's collider height, 6 lower it by the renderer
	/// height only, and 5 or fewer return it to the initial y. The x and z values are kept so
	/// player movement is not reset.
	/// </summary>
	private void UpdateStackHolderPosition() {
		int s = this.StackHeight - this.SmightyCharacterColliders.Count;
		Vector3 position = new Vector3();
	 	if (s <= 0) {
			position.x = this.StackHolder.transform.position.x;
			position.y = this.StackInitPosition.y - (this.StackHolder.GetComponent<Renderer>().bounds.size.y + this.SmightyCharacterColliders[0].GetComponent<BoxCollider2D>().bounds.size.y);
			position.z = this.StackHolder.transform.position.z;
		} else if (s == 1) {
			position.x = this.StackHolder.transform.position.x;
			position.y = this.StackInitPosition.y - (this.StackHolder.GetComponent<Renderer>().bounds.size.y);
			position.z = this.StackHolder.transform.position.z;
		} else {
			position.x = this.StackHolder.transform.position.x;
			position.y = this.StackInitPosition.y ;
			position.z = this.StackHolder.transform.position.z;
		}
		this.StackHolder.transform.position = position;
	}

	//
	//  FREEZER
	//
	private void OnFreezerSpawn(FreezingCollider freezer) {
		try {
			freezer.ON_FREEZE += OnFreeze;
			freezer.ON_DESTROY += OnFreezerDestroy;
		}catch (System.Exception e) {
			Debug.Log(e);
		}
	}

	private void OnFreeze(FreezingCollider freezer) {
		this.FreezeStack();

		// The reported stack height is the count of the player's saved list, not the number of
		// characters currently on screen.
		GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("GAME").SetEventAction("Ice Block").SetEventLabel("Stack Height").SetEventValue(this.data.playerData.smighties.Count));
		Analytics.CustomEvent("Ice Block", new Dictionary<string, object>()
			{ {"Category", "GAME"}, {"Stack Height", data.playerData.smighties.Count}});
	}

	private void OnFreezerDestroy(FreezingCollider freezer) {
		try {
			freezer.ON_FREEZE -= OnFreeze;
			freezer.ON_DESTROY -= OnFreezerDestroy;
		}catch (System.Exception e) {
			Debug.Log(e);
		}
	}
	
	//
	//  KILLER
	//
	private void OnKillerSpawn(KillerCollider killer) {
		try {
			killer.ON_KILL += OnKill;
			killer.ON_DESTROY += OnKillerDestroy;
		}catch (System.Exception e) {
			Debug.Log(e);
		}
	}

	private void OnKill(KillerCollider killer) {
		this.data.playerData.lives--;

		// When lives reach zero or less, they are forced to -1 and game over is raised; no Kill
		// coroutine runs, so the tower is left as it is.
		if (this.data.playerData.lives <= 0) {			
			Debug.Log("LIVES - " + this.data.playerData.lives.ToString());
			data.playerData.lives = -1;
			if (this.ON_GAMEOVER != null) {
				this.ON_GAMEOVER();
			}
		} else {
			StartCoroutine(this.Kill());
		}

		GoogleAnalyticsSingletone.Instance.LogEvent(new EventHitBuilder().SetEventCategory("GAME").SetEventAction("Anvil").SetEventLabel("Stack Height").SetEventValue(this.data.playerData.smighties.Count));
		Analytics.CustomEvent("Anvil", new Dictionary<string, object>()
			{ {"Category", "GAME"}, {"Stack Height", data.playerData.smighties.Count}});
	}

	private IEnumerator Kill() {
	
		// Input is switched off so the plate stays still while the tower is rebuilt; it is
		// switched back on below, before the last 0.3 s wait.
		this.StackHolder.UpdateInput = false;
		int maxKill = Mathf.Min(KillForce, this.SmightyCharacterColliders.Count);
		List<SmightyCharacterCollider> killedSmighties = new List<SmightyCharacterCollider>();
		for (int i = 0; i < maxKill; i++) {
			try {
				// Each pass takes the current top, so successive passes peel the tower from the
				// top down.
				SmightyCharacterCollider smighty = this.SmightyColliders[this.SmightyCharacterColliders.Count - 1];
				Rigidbody2D smightyRB = smighty.GetComponent<Rigidbody2D>();
				// Removed characters keep their colliders disabled until 0.3 s after the rebuild,
				// so they cannot hit the tower while they fall.
				smighty.GetComponent<Collider2D>().enabled = false;
				smighty.AcceptConnection = false;
				smighty.IsConnected = false;
				smightyRB.gravityScale = 1;
				smightyRB.AddTorque(10);
				// The sideways push alternates: i=0 goes left (-100), i=1 goes right (+100).
				smightyRB.AddForce(new Vector2((i%2) != 0 ? 100 : - 100, 500));
				smightyRB.drag = 0;
				smightyRB.angularDrag = 0;
				smighty.LeftMotor.connectedBody = null;
				smighty.RightMotor.connectedBody = null;
				smighty.LeftMotor.enabled = false;
				smighty.RightMotor.enabled = false;
				killedSmighties.Add(this.SmightyColliders[this.SmightyCharacterColliders.Count - 1]);
				this.SmightyColliders.RemoveAt(this.SmightyCharacterColliders.Count - 1);

				if (this.UpdatePlayerData) {
					this.data.playerData.smighties.RemoveAt(this.data.playerData.smighties.Count - 1);

					if (this.ON_REMOVED != null) {
						ON_REMOVED(smighty);
					}
				}

			} catch (System.Exception e) {
				Debug.LogError(e);
			}
		}

		// Example: StackHeight 7 with 4 characters left gives a spawnCount of 3. With 7 saved
		// entries, passes 1, 2 and 3 read indexes 2, 1 and 0. Each new character is inserted at
		// the bottom. A negative index skips that pass.
		int currentSmighties = this.SmightyColliders.Count;
		int spawnCount = this.StackHeight - currentSmighties;
		for (int i = 1; i <= spawnCount; i++) {
			if (data.playerData.smighties.Count - (currentSmighties + i) >= 0) {
				Smighty s = data.GetSmightyById(data.playerData.smighties[data.playerData.smighties.Count - (currentSmighties + i)]);
				GameObject go = this.Spawner.SpawnSmighty(s, new Vector3(0, 0, 0));
				SmightyCharacterCollider collider = go.GetComponent<SmightyCharacterCollider>();
				// Lets the spawned object run one physics step before its rotation is reset and it
				// is connected.
				yield return new WaitForFixedUpdate();

				collider.transform.rotation = Quaternion.identity;
				// An emptied tower has no bottom to lift: the new character goes straight onto the plate.
				if (this.SmightyColliders.Count > 0) {
					// Lifts the current bottom by 2+i units to make room for the new character
					// underneath.
					this.SmightyColliders[0].transform.Translate(0, 2 + i, 0);
					this.SmightyColliders[0].transform.rotation = Quaternion.identity;
					this.SmightyColliders[0].ConnectCollider(collider);
				}
				this.SmightyColliders.Insert(0, collider);

				collider.IsPhysicsEnabled = false;
				collider.ConnectCollider(this.StackHolder);

				yield return new WaitForSeconds(0.1f);
			}
		}

		// Reconnects every character, closes their connections, turns physics back on, and applies
		// an active freeze to the newcomers.
		for (int i = 0; i < this.SmightyCharacterColliders.Count; i++) {
			this.SmightyColliders[i].IsConnected = true;
			this.SmightyColliders[i].AcceptConnection = false;
			this.SmightyColliders[i].IsPhysicsEnabled = true;
			if (this.IsFreezed && !this.SmightyColliders[i].IsFreezed) {
				this.SmightyColliders[i].IsFreezed = true;
				this.SmightyColliders[i].GetComponent<SmightyCharacter>().Freeze();
			}
		}

		// Only the top character accepts a new connection; when the tower is empty, the plate
		// accepts it instead.
		if (this.SmightyColliders.Count > 0) {
			this.SmightyColliders[this.SmightyColliders.Count - 1].AcceptConnection = true;
		} else {
			this.StackHolder.AcceptConnection = true;
		}

		this.UpdateStackHolderPosition();
		this.StackHolder.UpdateInput = true;

		yield return new WaitForSeconds(0.3f);
		
		for (int i = 0; i < killedSmighties.Count; i++) {
			killedSmighties[i].GetComponent<Collider2D>().enabled = true;
		}
		Debug.Log("KILL PROCESS COMPLETE");
		yield return true;
	}

	private void OnKillerDestroy(KillerCollider killer) {
		try {
			killer.ON_KILL -= OnKill;
			killer.ON_DESTROY -= OnKillerDestroy;
		}catch (System.Exception e) {
			Debug.Log(e);
		}
	}

	/// <summary>
	/// Waits delay seconds, then calls the action once. FreezeStack keeps the handle so it can stop
	/// the timer.
	/// </summary>
	private IEnumerator Timer(float delay, System.Action updateAction) {
		yield return new WaitForSeconds(delay);
		updateAction();
	}
}
