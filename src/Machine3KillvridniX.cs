/*
 * Kill zone that fires only while both vridniX and the machine's Body are inside it. The triggers
 * set and clear the two flags, and Update checks them every frame.
 */
using UnityEngine;

public class Machine3KillvridniX : MonoBehaviour
{

    bool _vridniXIn;
    bool _machineIn;

    // Update is called once per frame
    void Update()
    {
        if (_vridniXIn && _machineIn)
        {
            // Clearing the flag first allows one kill per entry; vridniX must leave and re-enter
            // to fire it again.
            _vridniXIn = false;
            KillvridniX();
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if (other.name == "vridniX")
            {
                _vridniXIn = true;
            }
        }

        // Body is matched by name alone, whether or not its collider is a trigger.
        if (other.name == "Body")
        {
            _machineIn = true;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.isTrigger)
        {
            if (other.name == "vridniX")
            {
                _vridniXIn = false;
            }
        }

        if (other.name == "Body")
        {
            _machineIn = false;
        }
    }

    public void KillvridniX()
    {
        Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().setCharaIsDead(true);
        SoundScript.instance.PlaySound("end_failure", -1f, 0f);
    }
}
