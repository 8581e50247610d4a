/*
 * Handles layer-28 triggers by comparing each trigger's height with groundCheck: at or below it,
 * the body's colliders collide with the trigger's parent collider, and above it they pass through.
 * At Start it also disables collisions between its own layer and layer 23.
 */
using UnityEngine;

public class BodyTrogoglux : MonoBehaviour
{
    public Transform groundCheck;
    // Start is called before the first frame update
    void Start()
    {
        // IgnoreLayerCollision is a global physics setting, so it affects every object on these
        // two layers, not only this one.
        Physics2D.IgnoreLayerCollision(gameObject.layer, 23);
    }

    // If trigger 28 which is the hitbox to pass through go up no collision
    // Else stop no collision
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.layer == 28)
        {
            // The comparison is repeated on each stay, so the collision setting follows the
            // trigger's position relative to groundCheck while they overlap.
            if (other.transform.position.y < groundCheck.position.y)
            {
                foreach (Collider2D collider in GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(collider, other.transform.parent.GetComponent<Collider2D>(), false);
                }
            }
            else
            {
                foreach (Collider2D collider in GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(collider, other.transform.parent.GetComponent<Collider2D>());
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == 28)
        {
            if (other.transform.position.y < groundCheck.position.y)
            {
                foreach (Collider2D collider in GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(collider, other.transform.parent.GetComponent<Collider2D>(), false);
                }
            }
            else
            {
                foreach (Collider2D collider in GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(collider, other.transform.parent.GetComponent<Collider2D>(), true);
                }
            }
        }
    }
}
