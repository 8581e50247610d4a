/*
 * Engine weak point: the second dash hit from vridniX calls DestroyEngine on the MachineScript two
 * levels up. Later hits push lifepoints below zero and do nothing more.
 */
using UnityEngine;

public class Machine3Moteur : MonoBehaviour
{

    int lifepoints = 2;

    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if (other.name == "vridniX")
            {
                if (other.GetComponent<CharacterControllerScript>().GetDash())
                {
                    Debug.Log("okok");

                    lifepoints -= 1;

                    if (lifepoints == 0)
                    {
                        transform.parent.parent.GetComponent<MachineScript>().DestroyEngine();
                    }
                }
            }
        }
    }
}
