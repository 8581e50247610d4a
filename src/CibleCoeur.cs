/*
 * Zone that pauses a heart's chase: a trigger collider tagged "Coeur" stops following on entry and
 * starts following again through ReFollow on exit.
 */
using UnityEngine;

public class CibleCoeur : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if (other.tag == "Coeur")
            {
                other.GetComponent<CoeurRouxbot>().SetFollow(false);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if (other.tag == "Coeur")
            {
                // ReFollow runs as a coroutine of this object, so it stops if this component is
                // disabled or destroyed first.
                StartCoroutine(other.GetComponent<CoeurRouxbot>().ReFollow());
            }
        }
    }
}
