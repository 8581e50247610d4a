/*
 * A spawn marker whose state cycles from 1 to 4 and that plays a 0.75 s "Active" animation pulse.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour
{
    public int state;

    Animator anim;


    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
    }


    public IEnumerator launchSpawn()
    {
        anim.SetBool("Active", true);
        yield return new WaitForSeconds(0.75f);
        anim.SetBool("Active", false);
    }

    public void ChangeState()
    {
        state += 1;
        // A state of 4 wraps to 1.
        if(state > 4)
        {
            state = 1;
        }
    }
}
