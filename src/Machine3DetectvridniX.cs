/*
 * Copies whether vridniX's trigger collider is inside this zone into the _vridniXIn field of the
 * MachineScript two levels up, setting it on entry and clearing it on exit.
 */
using UnityEngine;

public class Machine3DetectvridniX : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if(other.name == "vridniX")
            {
                transform.parent.parent.GetComponent<MachineScript>()._vridniXIn = true;
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if (other.name == "vridniX")
            {
                transform.parent.parent.GetComponent<MachineScript>()._vridniXIn = false;
            }
        }
    }
}
