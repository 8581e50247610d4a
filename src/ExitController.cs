/*
 * Runs an exit trigger zone that either ends the level for the player or pulls certain other
 * characters in and removes them. Start looks up the game controller and sound script in the
 * shared Bibliotheque dictionary. While the exit is unblocked, the player entering a zone tagged
 * Zone_Exit raises flags on GameController, whose Update then ends the level. Listed characters
 * are instead absorbed by a shrinking coroutine and destroyed. A blocked exit opens once
 * DecreaseTarget has counted numberTarget down to zero.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;

public class ExitController : MonoBehaviour
{
    private GameObject gameController;
    private GameController gameControllerScript;
    private SoundScript soundScript;
    public bool fakeExit;

    public bool exitBlocked;
    private bool alreadyEnter;
    private bool vridniXEnter;
    public int numberTarget;

    void Start ()
    {
        gameController = Bibliotheque.bibliotheque["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(!exitBlocked)
        {
            // vridniXEnter latches, so each exit reports the player at most once. An object named
            // Vilbel is excluded here even when it is tagged Player.
            if(tag == "Zone_Exit" && other.tag == "Player" && !vridniXEnter && other.name != "Vilbel")
            {
                vridniXEnter = true;
                if(SceneManager.GetActiveScene().name == "chambre")
                {
                    gameControllerScript.setChambre(true);
                }
                // GameController.Update polls this flag and calls EndLevel(1).
                gameControllerScript.setExitIsTouched(true);
                soundScript.PlaySound("end_success", -1f, 0f);
                // A true fakeExit makes EndLevel skip setting end and skip the level-finish fade.
                gameControllerScript.setFakeExit(fakeExit);
            }

            //Trogoglux end
            if(other.name == "Venn" || other.name == "Toutou" || other.tag == "Trogoglux" || other.name == "Beta" || other.name == "Ghost" || other.name == "Mayonez" || (other.name == "Vilbel" && other.tag != "Player"))
            {
                // alreadyEnter is shared by all listed characters, so this exit absorbs only the
                // first one that reaches it.
                if(!alreadyEnter)
                {
                    alreadyEnter = true;
                    StartCoroutine(CharaDisappear(other.gameObject));
                    if(other.name == "Venn")
                    {
                        soundScript.PlaySound("end_success", -1f, 0f);
                        // GetComponentsInChildren returns the root first and then the children, so
                        // the last element is the deepest, last-listed child. Only that child's
                        // Animator gets scenario 1.
                        other.GetComponentsInChildren<Transform>()[other.GetComponentsInChildren<Transform>().Length -1].GetComponent<Animator>().SetInteger("NumAnimScenario", 1);
                    }
                }
            }
        }
    }

    public void DecreaseTarget()
    {
        numberTarget--;

        // The exit unlocks only when the count hits exactly zero. Starting from 3, the third call
        // unlocks it, and later calls drive the count negative without unlocking again.
        if(numberTarget == 0)
        {
            UnlockExit();
        }
    }

    public void UnlockExit()
    {
        // Index 0 is this object's own Transform, so index 1 is its first child. Hiding that
        // child's sprite removes the visible barrier.
        GetComponentsInChildren<Transform>()[1].GetComponent<SpriteRenderer>().enabled = false;    
        exitBlocked = false;
    }

    IEnumerator CharaDisappear(GameObject other)
    {
        // 5f * 0.01f = 0.05, so the character first moves 5% of the way toward the exit centre.
        other.transform.position = Vector3.Lerp(other.transform.position,transform.position,5f * 0.01f);

        // 50 steps of 0.025 s take about 1.25 s. Scale ends near 0.97^50 ≈ 0.22 of its start, and
        // the spin per step grows by 2° each time. Gravity and velocity are zeroed on every step
        // so physics cannot pull the body away meanwhile.
        for(int i = 0; i < 50; i++)
        {
            other.GetComponent<Rigidbody2D>().gravityScale = 0;
            other.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
            other.transform.Rotate(new Vector3(0, 0 ,1)*i*2f);
            other.transform.position = Vector3.Lerp(other.transform.position,transform.position,0.05f);
            other.transform.localScale = new Vector3(other.transform.localScale.x * 0.97f, other.transform.localScale.y * 0.97f);
            yield return new WaitForSeconds(0.025f);
        }
        // The object is moved far off-screen just before it is destroyed.
        other.transform.position = new Vector3(-999f,999f);
        Destroy(other.gameObject);
    }
}
