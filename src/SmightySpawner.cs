/*
 * Drops falling pickups from just above the top of the main camera's view: regular and golden
 * characters, ice cubes and killers. Spawn is the single tick; it counts down three randomized
 * counters and reschedules itself through Timer while AutoSpawning is true. Freezers and killers
 * are delayed by short coroutines, and StopSpawning halts the scheduling. Each kind comes from its
 * own list pool, which is filled when a spawned object's ON_DESTROY event fires. Listeners are
 * notified through the three spawn events after each object has been placed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SmightySpawner : MonoBehaviour
{
    public delegate void SmightySpawned(SmightyCharacterCollider smighty);
    public event SmightySpawned ON_SMIGHTY_SPAWN;

    public delegate void FreezerSpawned(FreezingCollider iceCube);
    public event FreezerSpawned ON_FREEZER_SPAWN;

    public delegate void KillerSpawned(KillerCollider killer);
    public event KillerSpawned ON_KILLER_SPAWN;

    public bool AutoSpawning = false;
    public bool SpawnSmighties = true;
    public bool SpawnFreeze = true;
    public bool SpawnKill = true;
    public bool SpawnGoldenSmighty = true;
    /// <summary>
    /// Read in Awake to seed the counters, so it must be assigned before Awake runs.
    /// </summary>
    public SpawningRules Rules;

    Data data;
    /// <summary>
    /// World-space width and height of the main camera's view; for example, orthographicSize 5 and
    /// aspect 1.6 give 16 by 10.
    /// </summary>
    Vector2 CameraSize;
    Coroutine SpawnMainCoroutine;
    Coroutine SpawnKillerCoroutine;
    Coroutine SpawnFreezerCoroutine;
    List<GameObject> SmightyPool;
    List<GameObject> FreezerPool;
    List<GameObject> KillerPool;
    /// <summary>
    /// Each counter drops by one per Spawn call and fires once it reaches zero, so a counter set to
    /// 3 fires on the fourth call.
    /// </summary>
    int SpawnFreezeCounter;
    int SpawnKillCounter;
    int SpawnGoldenSmightyCounter;


    void Awake()
    {
        data = Data.getInstance();
        CameraSize = new Vector2();
        CameraSize.y = Camera.main.orthographicSize * 2;
        CameraSize.x = CameraSize.y * Camera.main.aspect;
        SmightyPool = new List<GameObject>();
        FreezerPool = new List<GameObject>();
        KillerPool = new List<GameObject>();

        SetFreezingCounter();
        SetKillerCounter();
        SetGoldenSmightyCounter();
    }


    public void Spawn()
    {
        try
        {
            // The counter is reset before the SpawnFreeze check, so turning the flag off still
            // consumes the turn rather than deferring it.
            if (SpawnFreezeCounter <= 0)
            {
                SetFreezingCounter();
                if(SpawnFreeze)
                    SpawnFreezerCoroutine = StartCoroutine(Timer(UnityEngine.Random.Range(0.5f, 1f), delegate { SpawnFreezer(); }));
            }
            else
            {
                SpawnFreezeCounter--;
            }

            if (SpawnKillCounter <= 0)
            {
                SetKillerCounter();

                if (SpawnKill)
                {
                    // The integer Range excludes its maximum, so this yields min to max minus one
                    // killers, or exactly min when the two are equal.
                    int Killers = UnityEngine.Random.Range(Rules.spawnKillQuantityMin, Rules.spawnKillQuantityMax);
                    while(Killers > 0)
                    {
                        // Each killer gets its own random delay; only the last coroutine handle is
                        // kept in the field.
                        SpawnKillerCoroutine = StartCoroutine(Timer(UnityEngine.Random.Range(0.5f, 1f), delegate { SpawnKiller(); }));
                        Killers--;
                    }
                }
            }
            else
            {
                SpawnKillCounter--;
            }


            if (SpawnGoldenSmightyCounter <= 0)
            {
                SetGoldenSmightyCounter();
                if (SpawnGoldenSmighty)
                    SpawnSmighty(Data.getInstance().GetSmightyById(0));
            }
            else
            {
                SpawnGoldenSmightyCounter--;
            }

            if (SpawnSmighties)
            {
                List<Smighty> SmightiesAvailable = Data.getInstance().GetSmightiesByThemeId(data.GetSelectedTheme().id);
                // The integer Range gives a valid index when the list is non-empty; an empty list
                // throws, and the catch then skips the rescheduling below, ending the auto-spawn
                // loop.
                SpawnSmighty(SmightiesAvailable[UnityEngine.Random.Range(0, SmightiesAvailable.Count)]);
            }

            // Self-rescheduling is what makes Spawn repeat; one manual call with AutoSpawning true
            // starts the loop.
            if (AutoSpawning)
                SpawnMainCoroutine = StartCoroutine(Timer(UnityEngine.Random.Range(Rules.spawnSpeedMin, Rules.spawnSpeedMax), delegate { Spawn(); }));
        }
        catch(Exception e)
        {
            Debug.Log(e);
        }
    }

    public void StopSpawning()
    {
        try
        {
            // Clearing the flag also disarms any delayed freezer or killer timer that is still
            // pending, because the parameterless spawners check it when they fire.
            AutoSpawning = false;
            if (SpawnMainCoroutine != null)
                StopCoroutine(SpawnMainCoroutine);

            if (SpawnFreezerCoroutine != null)
                StopCoroutine(SpawnFreezerCoroutine);

            if (SpawnKillerCoroutine != null)
                StopCoroutine(SpawnKillerCoroutine);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    public GameObject SpawnSmighty(Smighty smighty)
    {
        // x stays one unit inside each side edge and y is half the view height; with a 16 by 10
        // view that is x in -7..7, y = 5.
        return SpawnSmighty(smighty, new Vector3(UnityEngine.Random.Range(-(CameraSize.x / 2) + 1, (CameraSize.x / 2) - 1), CameraSize.y / 2, 0));
    }

    public GameObject SpawnSmighty(Smighty smighty, Vector3 position)
    {
        GameObject GO = null;
        if (SmightyPool.Count > 0)
        {
            GO = SmightyPool[0];
            SmightyPool.RemoveAt(0);
            GO.SetActive(true);
        }
        else
        {
            // The destroy handler is attached only on creation; pooled objects keep that
            // subscription when reused.
            GO = (GameObject)GameObject.Instantiate(Resources.Load("Smighty"));
            GO.GetComponent<SmightyCharacterCollider>().ON_DESTROY += this.OnSmightyDestroy;
        }

        // Physics values are reset on every spawn because a pooled object may carry changes from
        // its previous life.
        GO.GetComponent<Rigidbody2D>().gravityScale = UnityEngine.Random.Range(Rules.gravityMin, Rules.gravityMax);
        GO.GetComponent<Rigidbody2D>().drag = 0f;
        GO.GetComponent<Rigidbody2D>().angularDrag = 0f;
        GO.GetComponent<Collider2D>().enabled = true;
        GO.GetComponent<SmightyCharacter>().data = smighty;
        GO.transform.localPosition = position;

        // Raised after the object is fully configured, so listeners see its final data and
        // position.
        if (ON_SMIGHTY_SPAWN != null)
            ON_SMIGHTY_SPAWN(GO.GetComponent<SmightyCharacterCollider>());

        return GO;
    }

    /// <summary>
    /// Deactivated rather than destroyed, so the next SpawnSmighty can reuse it.
    /// </summary>
    void OnSmightyDestroy(SmightyCharacterCollider smighty)
    {
        SmightyPool.Add(smighty.gameObject);
        smighty.gameObject.SetActive(false);
    }



    public GameObject SpawnFreezer()
    {
        // Returns null when auto-spawning is off, so delayed calls that outlive StopSpawning spawn
        // nothing.
        if (!AutoSpawning)
        {
            return null;
        }

        return SpawnFreezer(new Vector3(UnityEngine.Random.Range(-(CameraSize.x / 2) + 1, (CameraSize.x / 2) - 1), CameraSize.y / 2, 0));
    }

    public GameObject SpawnFreezer(Vector3 position)
    {
        GameObject GO = null;
        if (FreezerPool.Count > 0)
        {
            GO = FreezerPool[0];
            GO.SetActive(true);
            FreezerPool.RemoveAt(0);
        }
        else
        {
            GO = (GameObject)GameObject.Instantiate(Resources.Load("IceCube"));
            // Gravity is only rolled on creation, so a reused ice cube keeps its first value.
            GO.GetComponent<Rigidbody2D>().gravityScale = UnityEngine.Random.Range(Rules.gravityMin, Rules.gravityMax);
            GO.GetComponent<FreezingCollider>().ON_DESTROY += this.OnFreezerDestroy;
        }

        GO.transform.localPosition = position;

        if (ON_FREEZER_SPAWN != null)
            ON_FREEZER_SPAWN(GO.GetComponent<FreezingCollider>());

        return GO;
    }

    public void SetFreezingCounter()
    {
        SpawnFreezeCounter = UnityEngine.Random.Range(Rules.spawnFreezeMin, Rules.spawnFreezeMax);
    }

    void OnFreezerDestroy(FreezingCollider freezer)
    {
        FreezerPool.Add(freezer.gameObject);
        freezer.gameObject.SetActive(false);
    }

    public GameObject SpawnKiller()
    {
        if (!AutoSpawning)
        {
            return null;
        }

        return SpawnKiller(new Vector3(UnityEngine.Random.Range(-(CameraSize.x / 2) + 1, (CameraSize.x / 2) - 1), CameraSize.y / 2, 0));
    }

    public GameObject SpawnKiller(Vector3 position)
    {
        GameObject GO = null;
        if (KillerPool.Count > 0)
        {
            GO = KillerPool[0];
            GO.SetActive(true);
            KillerPool.RemoveAt(0);
        }
        else
        {
            GO = (GameObject)GameObject.Instantiate(Resources.Load("Killer"));
            // Killers use their own gravity range, set only when the object is first created.
            GO.GetComponent<Rigidbody2D>().gravityScale = UnityEngine.Random.Range(Rules.killGravityMin, Rules.killGravityMax);
            GO.GetComponent<KillerCollider>().ON_DESTROY += this.OnKillerDestroy;
        }


        GO.transform.localPosition = position;

        if (ON_KILLER_SPAWN != null)
            ON_KILLER_SPAWN(GO.GetComponent<KillerCollider>());

        return GO;
    }
    public void SetKillerCounter()
    {
        // The integer Range excludes the maximum, so the counter lands between spawnKillMin and
        // spawnKillMax minus one.
        SpawnKillCounter = UnityEngine.Random.Range(Rules.spawnKillMin, Rules.spawnKillMax);
    }

    public void SetGoldenSmightyCounter()
    {
        SpawnGoldenSmightyCounter = UnityEngine.Random.Range(Rules.goldenSmightyMin, Rules.goldenSmightyMax);
        Debug.Log("GOLDEN COUNTER SET - " + SpawnGoldenSmightyCounter);
    }

    void OnKillerDestroy(KillerCollider killer)
    {
        KillerPool.Add(killer.gameObject);
        killer.gameObject.SetActive(false);
    }


    /// <summary>
    /// Waits the given seconds, then runs the action once; stopping the coroutine first cancels the
    /// action.
    /// </summary>
    IEnumerator Timer(float delay, Action updateAction)
    {
        yield return new WaitForSeconds(delay);
        updateAction();
    }
}
