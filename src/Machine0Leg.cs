/*
 * Leg weak point: the second dash hit from vridniX switches the MachineScript two levels up to its
 * temporary state, hides the left leg and activates _startCS.
 */
using UnityEngine;

public class Machine0Leg : MonoBehaviour
{

    public GameObject _startCS;
    public GameObject _leftLeg;

    int lifepoints = 2;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if(other.name == "vridniX")
            {
                if (other.GetComponent<CharacterControllerScript>().GetDash())
                {
                    lifepoints -= 1;

                    // After reaching 0 the count goes negative, so this block runs only once.
                    if(lifepoints == 0)
                    {
                        transform.parent.parent.GetComponent<MachineScript>().ChangeStateTemp();

                        _leftLeg.SetActive(false);
                        _startCS.SetActive(true);
                    }
                }
            }
        }
    }
}
