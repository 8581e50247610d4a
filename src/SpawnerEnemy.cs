/*
 * Collects the Spawner components under the "spawners" object, then runs a repeating wave loop.
 * Every timerSpawn seconds it spawns one Rouxbot per spawner under _parentClones at speed 2.
 * FXSpawn plays each spawner's warning animation 0.7 s before each wave. The loop stops once
 * GameController.end is set or _parentClones holds 50 or more clones. SpawnDelayed adds a single
 * wave outside the loop.
 */
using System.Collections;
using UnityEngine;

public class SpawnerEnemy : MonoBehaviour
{
    Spawner[] tabSpawn;
	Vector2 positionSpawn;
	int mySens;
	int i;
	public int timerSpawn;
	Enemy2Script script2;
    bool debut;
    public bool spawnerActive;

	GameObject gameController;
	SoundScript soundScript;
	GameController gameControllerScript;

    GameObject _rouxbot;
    public GameObject _parentClones;

    void Awake()
    {
        _rouxbot = Resources.Load("Prefabs/Foes/Rouxbot") as GameObject;
    }

	// Use this for initialization
	void Start () 
    {
		mySens = 1;
        debut = false;

		gameController = Bibliotheque.bibliotheque ["gameController"];
		gameControllerScript = gameController.GetComponent<GameController>();
		soundScript = gameController.GetComponent<SoundScript>();

        // The returned array starts with the "spawners" object's own Transform, hence the −1 and
        // the index from 1. Every descendant is included, so each one needs a Spawner or its entry
        // is null.
        tabSpawn = new Spawner[Bibliotheque.bibliotheque["spawners"].GetComponentsInChildren<Transform>().Length - 1];
        for (int i = 1; i < Bibliotheque.bibliotheque["spawners"].GetComponentsInChildren<Transform>().Length; ++i)
        {
            tabSpawn[i - 1] = Bibliotheque.bibliotheque["spawners"].GetComponentsInChildren<Transform>()[i].GetComponent<Spawner>();
        }

        StartCoroutine(FXSpawn());
        // With a timerSpawn of 5, the first warning plays at 4.3 s and the first wave at 5 s.
        StartCoroutine(SpawnEnemy(true, false));
        debut = true;
	}

    IEnumerator SpawnEnemy(bool first, bool delay)
    {
        if (first && !delay)
        {
            yield return new WaitForSeconds(timerSpawn);
        }

        foreach (Spawner spawner in tabSpawn)
        {
            // State 1 spawns 0.05 lower. All other states spawn at the spawner's position.
            if (spawner.state == 1)
            {
                positionSpawn = new Vector2(spawner.transform.position.x, spawner.transform.position.y -0.05f);
            }
            else if (spawner.state == 3)
            {
                positionSpawn = new Vector2(spawner.transform.position.x, spawner.transform.position.y);
            }
            else
            {
                positionSpawn = new Vector2(spawner.transform.position.x, spawner.transform.position.y);
            }

            GameObject newEnemy1 = Instantiate(_rouxbot, positionSpawn, Quaternion.identity);
            newEnemy1.transform.parent = _parentClones.transform;

		    
            // Set before the clone's Start runs, so RouxbotScript computes maxSpeed2 as 4 and
            // starts its walk animation.
            newEnemy1.GetComponent<RouxbotScript>().maxSpeed = 2f;
        }

        // The next warning starts right after a wave, so it fires 0.7 s before the following wave.
        if (!delay && !GameController.end)
        {
            StartCoroutine(FXSpawn());
        }
        yield return new WaitForSeconds(timerSpawn);
        // The cap is checked before a wave, so 48 clones and 4 spawners lead to 52.
        if (!delay && !GameController.end && _parentClones.transform.childCount < 50)
        {
            StartCoroutine(SpawnEnemy(false,false));
        }
    }

    IEnumerator FXSpawn()
    {
        if(!GameController.end)
        {
            yield return new WaitForSeconds(timerSpawn - .7f);
            foreach (Spawner spawner in tabSpawn)
            {
                StartCoroutine(spawner.launchSpawn());
            }
        }
        

    }
	/// <summary>
	/// Single extra wave after 0.8 seconds, skipped at the 50-clone cap, with the warning effect
	/// during the wait; type and num are not read.
	/// </summary>
	IEnumerator SpawnDelayed(int type, int num)
	{
        foreach (Spawner spawner in tabSpawn)
        {
            StartCoroutine(spawner.launchSpawn());
        }
		yield return new WaitForSeconds(0.8f);
        if (_parentClones.transform.childCount < 50)
        {
            // With delay true there is no initial wait, no warning and no rescheduling. The
            // regular loop's timing stays as it was.
            StartCoroutine(SpawnEnemy(false, true));
        }
	

	}
}
