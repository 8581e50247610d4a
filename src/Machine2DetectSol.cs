/*
 * Machine part that handles both landing and damage: touching walls while the machine jumps makes
 * it land. The second dash hit from vridniX switches the machine to its temporary state and starts
 * WaitFall.
 */
using UnityEngine;
using System.Collections;

public class Machine2DetectSol : MonoBehaviour
{

    public GameObject _startCS;
    public GameObject _MiddleLeg;

    int lifepoints = 2;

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
        if (other.tag == "Walls" && transform.parent.parent.GetComponent<MachineScript>().GetJumping())
        {
            transform.parent.parent.GetComponent<MachineScript>().Land();
        }

        if (other.isTrigger)
        {
            if (other.name == "vridniX")
            {
                if (other.GetComponent<CharacterControllerScript>().GetDash())
                {
                    lifepoints -= 1;

                    if (lifepoints == 0)
                    {
                        transform.parent.parent.GetComponent<MachineScript>().ChangeStateTemp();

                        StartCoroutine(WaitFall());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drops the machine over two seconds. After one second this part loses its colliders and
    /// sprite, state object 2 shows, and the machine's Rigidbody2D turns dynamic with rotation
    /// frozen, so physics moves it without spinning. After another second _startCS activates and
    /// state object 1 hides.
    /// </summary>
    IEnumerator WaitFall()
    {
        yield return new WaitForSeconds(1f);

        foreach(Collider2D myCollider in GetComponents<Collider2D>())
        {
            // Removing the colliders ends any further wall or dash triggers on this part.
            Destroy(myCollider);
        }

        GetComponent<SpriteRenderer>().enabled = false;
        transform.parent.parent.GetComponent<MachineScript>()._statesObjects[2].SetActive(true);
        transform.parent.parent.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        transform.parent.parent.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;

        yield return new WaitForSeconds(1f);

        _startCS.SetActive(true);

        transform.parent.parent.GetComponent<MachineScript>()._statesObjects[1].SetActive(false);
    }

    
}
