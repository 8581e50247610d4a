/*
 * Kills the player on contact with this body part. Entering the trigger always does, but staying
 * in it does only while the parent MegamolonScript reports the player below and not belowCeiling;
 * either way the parent's Dead() is called.
 */
using UnityEngine;

public class BodyF1Script : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            Debug.Log("15");
            Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().setCharaIsDead(true);
            GetComponentInParent<MegamolonScript>().Dead();
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            if(GetComponentInParent<MegamolonScript>().below && !GetComponentInParent<MegamolonScript>().belowCeiling){
                Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().setCharaIsDead(true);
                GetComponentInParent<MegamolonScript>().Dead();
            }
        }
    }
}
