/*
 * Weak point three levels below the machine: the second dash hit from vridniX calls
 * ChangeStateTemp and then ChangeState on its MachineScript. The count then goes negative, so this
 * happens only once.
 */
using UnityEngine;

public class Machine4Damage : MonoBehaviour {

    int lifepoints = 2;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if (other.name == "vridniX")
            {
                if (other.GetComponent<CharacterControllerScript>().GetDash())
                {
                    Debug.Log("WESH LA PUTAIN");

                    lifepoints -= 1;

                    if (lifepoints == 0)
                    {
                        transform.parent.parent.parent.GetComponent<MachineScript>().ChangeStateTemp();
                        transform.parent.parent.parent.GetComponent<MachineScript>().ChangeState();
                    }
                }
            }
        }
    }
}
