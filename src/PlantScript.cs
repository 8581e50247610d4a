/*
 * A plant hazard that sorts itself into one of four orientations from its z rotation when it
 * starts. It may then move under a matching "Rangee" row object and tags itself "Plant1" to
 * "Plant4" to match. On trigger contact with an object named "vridniX", it kills the character and
 * plays the failure sound. Other scripts can read the orientation and the Animator through the
 * getters.
 */
using UnityEngine;
using System.Collections;

public class PlantScript : MonoBehaviour
{
    GameObject character;
    Animator anim;

    GameObject gameController;
    CharacterControllerScript charaScript;
    GameController gameControllerScript;
    SoundScript soundScript;

    /// <summary>
    /// Orientation code from 1 to 4, taken from the z angle in Start.
    /// </summary>
    int state;
    int rotation;

    void Start()
    {
        character = Bibliotheque.bibliotheque ["character"];

        gameController = Bibliotheque.bibliotheque ["gameController"];
        charaScript = character.GetComponent<CharacterControllerScript>();
        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque ["soundScript"].GetComponent<SoundScript>();

        if (gameObject.GetComponent<Animator> () != null) {
            anim = gameObject.GetComponent<Animator>();
        }

        // eulerAngles.z lies in [0, 360), and the cast drops the fraction, so 45.7 becomes 45 and
        // gives state 1.
        rotation = (int) transform.eulerAngles.z;

        // Each state covers a 90° band centred on a right angle: 0 or 350 gives 1, 90 gives 4, 180
        // gives 3 and 270 gives 2.
        if (rotation > 315 || rotation <= 45) {
            state = 1;
        }
        else if (rotation > 45 && rotation <= 135) {
            state = 4;
        }
        else if (rotation > 135 && rotation <= 225) {
            state = 3;
        }
        else if (rotation > 225 && rotation <= 315) {
            state = 2;
        }

        // Reading transform.parent.name needs the plant to have a parent. The move happens only
        // when the parent is "Obstacles" and a row object for this state exists.
        if (transform.parent.name == "Obstacles") {
            if (GameObject.Find ("Rangee" + state.ToString ()) != null) {
                transform.parent = GameObject.Find ("Rangee" + state.ToString ()).transform;
            }
        }

        transform.tag = "Plant" + state;
    }

    void Update()
    {
    }

    IEnumerator EndAnim()
    {
        yield return new WaitForSeconds(0.2f);
        gameObject.GetComponent<PlantScript>().getAnim().SetBool("Move", false);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Once setCharaIsDead(true) runs, getCharaIsDead() is true, so any later plant contact
        // skips the sound.
        if (other.name == "vridniX" && !charaScript.getIsEnded() && !gameControllerScript.getCharaIsDead()) {
            gameControllerScript.setCharaIsDead(true);
            soundScript.PlaySound("end_failure", -1, 0);
        }
    }

    /// <summary>
    /// Changes only the field. The tag and parent chosen in Start stay as they are.
    /// </summary>
    public void setState(int value)
    {
        state = value;
    }

    public int getState()
    {
        return state;
    }

    public Animator getAnim()
    {
        return anim;
    }
}
