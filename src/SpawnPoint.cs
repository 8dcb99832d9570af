/*
 * Spawns random prefabs at its own position and rotation. A coroutine first waits fDelay, jitters
 * the count, then spawns once per fSpawnrate_waitTime until iSpawns runs out. Clearing bActive
 * pauses spawning without ending the loop. Spawned AI characters receive the patrol target and run
 * flag. Loading saved data keeps the prefab list and patrol target.
 */
using ComponentAI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static LevelEditor.LevelEditor;

public class SpawnPoint : SaveableObjectSerializeAll
{
    [SerializeField] private bool bActive = true;
    [SerializeField] private int iSpawns = 1;
    [SerializeField] public GameObject[] SpawnableObjects;
    [SerializeField] private float fSpawnrate_waitTime = 3f;
    [SerializeField] private int iSpawnsJitter;
    [SerializeField] private float fDelay;
    [SerializeField] private AINode rPatroulTarget;
    [SerializeField] private bool bRunOnSpawn;
    /// <summary>
    /// Index of the prefab chosen by the latest Spawn.
    /// </summary>
    public int spawnIndex = -1; 
    bool bTimerRunning;

    // Start is called before the first frame update
    void Start()
    {
        if (bActive)
        {
            StartCoroutine(Timer());
        }
    }


    IEnumerator Timer()
    {
        bTimerRunning = true;
        if(fDelay > 0)
        {
            yield return new WaitForSeconds(fDelay);
        }
        // Adds a random change in [max(-iSpawns, -iSpawnsJitter), iSpawnsJitter]. With iSpawns 5 and
        // jitter 2, 3 to 7 are spawned.
        iSpawns += UnityEngine.Random.Range(Mathf.Clamp(-iSpawnsJitter, -iSpawns, iSpawnsJitter), iSpawnsJitter + 1);

        while (iSpawns > 0)
        {
            // While inactive the loop keeps waiting without using up spawns.
            if (bActive)
            {
                Spawn();
                iSpawns--;
            }
            // Waits after every spawn, the last one included, before the timer counts as stopped.
            yield return new WaitForSeconds(fSpawnrate_waitTime);
        }
        bTimerRunning = false;
    }

    void OnDisable()
    {
        // A deactivated object's Timer stops, so the next activation starts it again.
        bTimerRunning = false;
    }


    /// <summary>
    /// An activation starts the Timer only when none is running; a running one resumes spawning.
    /// </summary>
    public void SetActivated(bool val)
    {
        bActive = val;
        if (bActive && !bTimerRunning)
        {
            StartCoroutine(Timer());
        }
    }

    public void Spawn()
    {
        spawnIndex = UnityEngine.Random.Range(0, SpawnableObjects.Length);
        var obj = Instantiate(SpawnableObjects[spawnIndex], transform.position, transform.rotation);


        if (rPatroulTarget)
        {
            var ccharacter = obj.GetComponent<CAICharacter>();

            // Only an instance whose root has a CAICharacter gets the target and run setting.
            if (ccharacter) {
                ccharacter.SetTarget(rPatroulTarget);
                ccharacter.cMovement.SetRun(bRunOnSpawn);
            }
        } else if (bRunOnSpawn)
        {
            var ccharacter = obj.GetComponent<CAICharacter>();

            if (ccharacter)
            {
                ccharacter.cMovement.SetRun(bRunOnSpawn);
            }
        }
    }

    public override void Deserialize(SaveObjData saveData)
    {
        // Copied before base.Deserialize overwrites the fields, then restored, so saved data never
        // replaces the prefab list or patrol node.
        GameObject[] oldSpawnableObjects = SpawnableObjects.Clone() as GameObject[];
        AINode old_rPatroulTarget = rPatroulTarget;
        base.Deserialize(saveData);
        SpawnableObjects = oldSpawnableObjects;
        rPatroulTarget = old_rPatroulTarget;
    }
}
