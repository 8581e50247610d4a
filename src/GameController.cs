/*
 * Controls each level scene: the entry transition, player death, reaching an exit, escaping back
 * to the room scene, and loading the next scene. Start refreshes Bibliotheque, plays a fade-in,
 * stores the current scene name in DataControl (except in "chambre"), saves, resets the static and
 * per-level flags, and caches the character and sound scripts. Other scripts report events through
 * setters such as setExitIsTouched, setCharaIsDead, setFakeExit and setChambre. Update polls those
 * flags and calls EndLevel, which either reloads the scene after a death cooldown or starts
 * FadeScene. FadeScene moves on to the next level, to "chambre", or back to the stored level.
 */
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// These statics outlive scene loads and are visible to other scripts. Start resets them on
	/// every load, and EndLevel and FakeDeath set end.
	/// </summary>
	public static int indiceZone;
    public static int levelNow;
    public static bool end;
    public static bool rotationNow;
    public static bool echap;

    public bool scrolling = true;
    public float timeFade = 2f;
    public bool echapOK = true;
    /// <summary>
    /// "-1" means no explicit next scene: FadeScene then builds the name from numMonde and
    /// numLevel.
    /// </summary>
    public string nameNextlevel = "-1";

    public int numLevel;
    public int numMonde;
    /// <summary>
    /// An empty or null value keeps the current music, and the literal text "null" stops it without
    /// starting another track.
    /// </summary>
    public string nomNextMusic;
    public float timeStart;
    public bool trogoglux;

    /// <summary>
    /// Values: -1 means the level has not ended, 1 means death, and 2 means the level was finished.
    /// Other scripts read it through GetTypeEnd.
    /// </summary>
    private int typeEnd = -1;
    private Vector2 posExit;
    private GameObject level;
    private bool fakeExit = false;

    private bool chambre = false;

	private bool exitIsTouched = false;
	private bool charaIsDead = false;
	public bool transitionsBar = true;
	private GameObject character;
    private CharacterControllerScript charaScript;
    private CharacterSecondScript newCharaScript;
    private bool justEnd = false;
    /// <summary>
    /// cooldownOK latches once a death reload is scheduled, so a death schedules only one scene
    /// reload.
    /// </summary>
    private bool cooldownOK = false;

    private string game_death = "GAME DEATH";
    private string game_end = "GAME END";
    public bool flashback = false;
    private GameObject tracker;
    private TrackerScript trackerScript;
    private SoundScript soundScript;

	private GameObject HSController;
	private HSController HSControllerScript;
    private Animator animFade;

    private Image imgSpace;
    private Image imgSpaceUnlock;

    private string id_player;

    private bool unlockNext;
    private bool transitionLigne = false;
    public bool _beginBlack = false;
    private int numLevelMax = 99;
    private int numLevelMaxbonus = 99;

    public GameObject _spawnPoint = null;
    private float shakeDecay = 0.0007f;
    public bool _fakeDeath = false;
    private GameObject _character_prefab;

    public GameObject[] _dialogvridniX;

    /// <summary>
    /// This blocks repeated EndLevel calls while the exit stays touched. ResetDeath clears it 5 s
    /// after each EndLevel.
    /// </summary>
    private bool exitOnce = false;

    private GameObject escapeExit;

    void Awake()
    {

        // FakeDeath instantiates this prefab to respawn the player.
        _character_prefab = Resources.Load("Prefabs/Character/vridniX") as GameObject;
    }   
    // Use this for initialization
    void Start ()
    {   
		Bibliotheque.refillDictionary();
        // After a death (alreadyDead) or with transitionsBar off, the gauge transition is skipped.
        // World 4 outside a flashback uses a 1 s camera fade instead of the gauge.
        if (TransitionJaugeScript.instance != null && !TryAgainScript.instance.alreadyDead && transitionsBar)
		{
            if (numMonde == 4 && !flashback)
            {
                
               Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(1f, true, 0, false, false, 0f, 0);
            }
            else
            {
                TransitionJaugeScript.GoFadeIn();
                StartCoroutine(TransitionJaugeScript.StartTransition());
            }
        }
        else if(!_beginBlack ||( _beginBlack && TryAgainScript.instance.alreadyDead))
        {
            // With _beginBlack set, the screen stays black on a first entry but still fades in
            // quickly after a death.
            Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(0.1f, true, 0, false, false, 0f, 0);
        }
        if(SceneManager.GetActiveScene().name != "chambre")
        {
            DataControl.control.nomLevel = SceneManager.GetActiveScene().name;
            // The music playing on the way in is remembered as the room music, unless the level
            // resumes from a checkpoint.
            if(!CheckpointController.checkpointControl._checkpoint)
            {
                SoundControl.control.nameMusicChambre = SoundControl.control.nameMusicPlaying;
            }
        }

        if(SceneManager.GetActiveScene().name == "chambre_trogoglux")
        {
            DataControl.control.phase = 1;
        }
        else if (SceneManager.GetActiveScene().name == "level1_5")
        {
            DataControl.control.phase = 2;
        }
        // The save runs on every scene start, so the level name and phase above persist even if
        // the player quits right away.
        DataControl.control.Save();
        escapeExit = Resources.Load("Prefabs/Interactive Objects/new sortie") as GameObject;
        indiceZone = 0;
        levelNow = 1;
        exitIsTouched = false;
        charaIsDead = false;
        rotationNow = false;
        cooldownOK = false;
        exitOnce = false;
        typeEnd = -1;

        if(GameObject.FindGameObjectWithTag("Zone_Exit") != null)
        {
            // posExit is taken from the first object tagged Zone_Exit. It keeps its default value
            // when there is none.
            posExit = GameObject.FindGameObjectWithTag("Zone_Exit").transform.position;
        }
        justEnd = false;

        character = Bibliotheque.bibliotheque["character"];
        // flashback selects which character script EndLevel will later call setIsEnded on.
        if(!flashback)
        {
            charaScript = character.GetComponent<CharacterControllerScript>();
        }
        else
        {
            newCharaScript = character.GetComponent<CharacterSecondScript>();
        }
        level = Bibliotheque.bibliotheque["level"];
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
        LanguageManager.Instance.ChangeLanguage(DataControl.control.languageCode);
        end = false;
        unlockNext = false;
        echap = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(charaIsDead && !end)
        {
            if(_fakeDeath)
            {
                // FakeDeath sets end before its first yield, so this branch starts it only once
                // per death.
                StartCoroutine(FakeDeath());
            }
            else
            {
                EndLevel(0);
            }
        }

        // If the exit is still flagged 5 s later, ResetDeath lets EndLevel run again. justEnd then
        // keeps the level-finish fade from starting twice.
        if(exitIsTouched && !exitOnce)
        {
            EndLevel(1);
        }

        // Escape works only while allowed, outside a gauge fade-in, if not already escaping, and
        // while the player has control.
        if(echapOK && InputManager.instance.escapeKey && !TransitionJaugeScript.instance.GetGoFadeIn() && !echap && character.GetComponent<CharacterControllerScript>().controlOK)
        {
            GameObject oldExit = GameObject.FindGameObjectWithTag("Zone_Exit");
            if(oldExit != null)
            {
                // The old exit is untagged so that tag lookups find only the spawned exit.
                oldExit.tag = "Untagged";
            }
            GameObject newSortie = Instantiate(escapeExit);
            newSortie.name = "new sortie";

            SoundScript.instance.PlaySound("apparitionPortail", -1f, 0f);
            SoundScript.instance.stopMusic(SoundControl.control.nameMusicPlaying, 1f);
            SoundScript.instance.LaunchMusic("Home_radio", 2f, 0f);

            character.GetComponent<Rigidbody2D>().gravityScale = 0f;
            character.GetComponentsInChildren<Transform>()[7].gameObject.SetActive(false);
            character.GetComponent<CharacterControllerScript>().setIsEnded(true);
            // The new exit is placed at the player's position, 5 units further along z.
            newSortie.transform.position = new Vector3(character.transform.position.x,character.transform.position.y,character.transform.position.z + 5f);
            newSortie.transform.tag = "Zone_Exit";
            echap = true;
            soundScript.StopSound("running",0f);
            // FadeScene(1) waits 1 s, then fades to the "chambre" scene.
            StartCoroutine(FadeScene(1));
        }

        // Holding Left Shift, Z and Return together stops all music and loads "startDemo".
        if(Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.Z) && Input.GetKey(KeyCode.Return))
        {
            SoundScript.instance.stopAllMusic(0f);
            SceneManager.LoadScene("startDemo");
        }
	}

    public void ChangeChara()
    {
        character = Bibliotheque.bibliotheque["character"];
        // This always takes CharacterControllerScript, even in flashback scenes.
        charaScript = character.GetComponent<CharacterControllerScript>();
    }

    private void EndLevel(int state)
    {
        echapOK = false;
        if(!fakeExit)
        {
            end = true;
        }
        exitOnce = true;
        // ResetDeath re-enables exit handling 5 s after any end, death included.
        StartCoroutine(ResetDeath());
        // DEBUT MORT OU FIN NIVEAU
        if(!flashback)
        {
            charaScript.setIsEnded(true);
        }
        else
        {
            newCharaScript.setIsEnded(true);
        }

        // MORT
        if(state == 0)
        {
            typeEnd = 1;
            TryAgainScript.instance.alreadyDead = true;
            DataControl.control.nbDeath++;
            // In a flashback the scene reloads after 1 s, otherwise after 0.25 s. No reload is
            // scheduled if one is pending or the gauge is already fading out.
            if(!cooldownOK && !TransitionJaugeScript.instance.GetGoFadeOut())
            {
                if(flashback)
                {
                    StartCoroutine(CooldownDeath(1f));
                }
                else
                {
                    StartCoroutine(CooldownDeath(0.25f));
                }
            }
        }

        // FIN DE NIVEAU
        else if(state == 1 && !justEnd && !fakeExit)
        {
            justEnd = true;
            typeEnd = 2;
            // ExitController sets chambre when the exit is reached in the "chambre" scene.
            // FadeScene(2) then returns to the level name stored in DataControl.
            if(chambre)
            {
                StartCoroutine(FadeScene(2));
            }
            else
            {
                StartCoroutine(FadeScene(0));
            }
        }
    }

    IEnumerator ResetDeath()
    {
        yield return new WaitForSeconds(5f);
        exitOnce = false;
    }

    private void SendData()
    {

    }

    IEnumerator CooldownDeath(float valueWait)
    {
        cooldownOK = true;
        yield return new WaitForSeconds(valueWait);
        // Reloading re-runs Start, which resets all per-level flags and statics.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name); 
    }

    IEnumerator FakeDeath()
    {
        // Setting end at once stops Update from starting this coroutine again on later frames.
        end = true;
        character.GetComponent<Rigidbody2D>().gravityScale = 0;
        character.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
        character.GetComponent<CharacterControllerScript>().anim.SetBool("Mort",true);
        Camera.main.GetComponent<SmoothCamera2D>().activeScroll = false;
        foreach(Collider2D charaCollider in character.GetComponents<Collider2D>())
        {
            // All colliders are disabled so the dying body no longer triggers anything during the
            // 0.25 s before it is destroyed.
            charaCollider.enabled = false;
        }
        yield return new WaitForSeconds(0.25f);
        Destroy(character);
        yield return new WaitForSeconds(0.1f);
        charaIsDead = false;
        end = false;
        // _spawnPoint must be assigned, or the respawn has no position. The new character replaces
        // the Bibliotheque entry so later lookups find it.
        character = Instantiate(_character_prefab, _spawnPoint.transform.position, transform.rotation);
        character.name = "vridniX";
        Bibliotheque.bibliotheque["character"] = character;
        ChangeChara();
        SetCamera();
        character.transform.parent = GameObject.Find("Livings").transform;
        foreach(GameObject dialog in _dialogvridniX)
        {
            // Every dialog in _dialogvridniX is pointed at the new character object.
            dialog.GetComponent<DialogManager>().setTab("vridniX", character);
        }
    }

    public void SetCamera()
    {
        Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(0.2f, true, 0, false, false, 0f, 0);
        // The camera snaps to the spawn point at z = -10 before smooth scrolling is re-enabled.
        Camera.main.transform.position = new Vector3(_spawnPoint.transform.position.x,_spawnPoint.transform.position.y, -10f);
        Camera.main.GetComponent<SmoothCamera2D>().activeScroll = true;
        Camera.main.GetComponent<SmoothCamera2D>().SetTarget();
    }

    IEnumerator cameraFlash()
    {
        yield return new WaitForSeconds(0.1f);
    }

    IEnumerator FadeScene(int value)
    {
        // Checkpoint progress is cleared for every kind of scene exit.
        CheckpointController.checkpointControl._checkpoint = false;
        CheckpointController.checkpointControl._deadCheckpoint = false;
        CheckpointController.checkpointControl._numCheckpoint = 0;
        StartCoroutine(TryAgainScript.instance.setDeadFalse());
        if(value == 0)
        {
            yield return new WaitForSeconds(0.5f);
            if(TransitionJaugeScript.instance != null)
            {
                // The music changes only when a real, different track name is given.
                if(nomNextMusic != string.Empty && nomNextMusic != "null" && nomNextMusic != null && nomNextMusic != SoundControl.control.nameMusicPlaying)
                {
                    SoundScript.instance.stopMusic(SoundControl.control.nameMusicPlaying, 2f);
                    SoundScript.instance.LaunchMusic(nomNextMusic, timeFade, timeStart);
                }
                else if(nomNextMusic == "null")
                {
                    SoundScript.instance.stopMusic(SoundControl.control.nameMusicPlaying, 2f);
                }
                if(nameNextlevel == "-1")
                {
                    if(flashback)
                    {
                        // With numMonde 2 and numLevel 3 this gives "level2fb_4", and the branch
                        // below gives "level2_4".
                        TransitionJaugeScript.GoFadeOut("level"+numMonde.ToString()+"fb_"+(numLevel + 1).ToString());
                    }
                    else
                    {
                        if(numMonde == 4)
                        {
                            // World 4 fades with the camera for 1 s and then loads directly,
                            // bypassing the gauge transition.
                            Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(1f, false, 0, false, false, 0f, 0);
                            yield return new WaitForSeconds(1f);
                            SceneManager.LoadScene("level"+numMonde.ToString()+"_"+(numLevel + 1).ToString());
                        }
                        else
                        {
                            TransitionJaugeScript.GoFadeOut("level"+numMonde.ToString()+"_"+(numLevel + 1).ToString());
                        }
                    }
                }
                else
                {
                    if(numMonde == 4)
                    {
                        Camera.main.GetComponent<TransitionCamera>().TransitionFadeIn(1f, false, 0, false, false, 0f, 0);
                        yield return new WaitForSeconds(1f);
                        SceneManager.LoadScene(nameNextlevel);
                    }
                    else
                    {
                        TransitionJaugeScript.GoFadeOut(nameNextlevel);
                    }
                }
            }
        }
        if(value == 1)
        {
            yield return new WaitForSeconds(1f);

            if(TransitionJaugeScript.instance != null)
            {
                TransitionJaugeScript.GoFadeOut("chambre");
            }
            yield return new WaitForSeconds(1.5f);
        }
        if(value == 2)
        {
            SoundScript.instance.stopMusic(SoundControl.control.nameMusicPlaying, 2f);
            // The room music recorded in Start is restored on the way back.
            SoundScript.instance.LaunchMusic(SoundControl.control.nameMusicChambre, 2f, 0f);

            if(TransitionJaugeScript.instance != null)
            {
                // nomLevel holds the last scene entered other than "chambre", as stored in Start.
                TransitionJaugeScript.GoFadeOut(DataControl.control.nomLevel);
            }
            yield return new WaitForSeconds(1.5f);
        }
    }

    public bool getExitIsTouched()
    {
        return exitIsTouched;
    }

    public void setExitIsTouched(bool value)
    {
        exitIsTouched = value;
    }
    public bool getCharaIsDead()
    {
        return charaIsDead;
    }

    public void setCharaIsDead(bool value)
    {
        charaIsDead = value;
    }

    public bool getUnlockNext()
    {
        return unlockNext;
    }

    public bool getEchap()
    {
        return echap;
    }

    public Vector2 getPosExit()
    {
        return posExit;
    }

    public void setPosExit(Vector2 value)
    {
        posExit = value;
    }

    public void setFakeExit(bool value)
    {
        fakeExit = value;
    }

    public void setChambre(bool value)
    {
        chambre = value;
    }

    public int GetTypeEnd()
    {
        return typeEnd;
    }
}
