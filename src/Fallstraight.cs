/*
 * When a Player-tagged trigger collider enters, its rigidbody is set moving at (-2, -7) with
 * gravity turned off.
 */
using UnityEngine;

public class Fallstraight : MonoBehaviour {

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Player") && other.isTrigger)
        {
            other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(-2, -7);
            other.gameObject.GetComponent<Rigidbody2D>().gravityScale = 0;
        }
    }
}
