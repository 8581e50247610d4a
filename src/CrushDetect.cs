/*
 * Watches the area at the character's feet: a moving-layer collider within sensitivityMovings
 * kills the character, a fast box entering from above marks it crushed, and a slow box is pushed
 * away. The crush flag goes to the parent's CharacterControllerScript and is cleared each frame
 * that no box-layer collider lies within 0.4.
 */
using UnityEngine;

public class CrushDetect : MonoBehaviour {

    public LayerMask movingLayers;
    public LayerMask caisseLayers;

    int sens = 0;
    public float sensitivityMovings = 1f;
    public float sensitivityCaisse = 0.2f;
    public float pushX = 2000f;
    public float pushY = 1500f;

    void Update()
    {
        // Repeats every frame the overlap lasts, until GameController.end is set.
        if (Physics2D.OverlapCircle(transform.position, sensitivityMovings, movingLayers) && !GameController.end)//Si le personnage est en mouvement et a les pieds sur un sol en mouvement
        {
            transform.parent.GetComponent<CharacterControllerScript>().GetGameControllerScript().setCharaIsDead(true);
            transform.parent.GetComponent<CharacterControllerScript>().GetSoundScript().PlaySound("end_failure", -1, 0);
        }
        if (!Physics2D.OverlapCircle(transform.position, 0.4f, caisseLayers))
        {
            transform.parent.GetComponent<CharacterControllerScript>().SetCrushed(false);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Layer test: OR-ing the layer's bit into the mask leaves the mask unchanged only when
        // that bit is already set; layer 8, for example, is bit 256.
        if (other.isTrigger && caisseLayers == (caisseLayers | (1 << other.gameObject.layer)))
        {
            // Fast means moving right above 3, moving left below -3 while rising above 2, or
            // falling faster than 2.
            if (other.GetComponent<Rigidbody2D>().velocity.x > 3 || ((other.GetComponent<Rigidbody2D>().velocity.x < -3 && other.GetComponent<Rigidbody2D>().velocity.y > 2) || (other.GetComponent<Rigidbody2D>().velocity.y < -2)))
            {
                // Only a box whose centre minus a third of its height is above this point counts
                // as crushing.
                if (other.transform.position.y - other.bounds.size.y / 3 > transform.position.y)
                {
                    transform.parent.GetComponent<CharacterControllerScript>().SetCrushed(true);
                }
            }
            else
            {
                // Pushes the box away from this point: a box to the right gets +pushX and one to
                // the left gets -pushX, both with upward pushY.
                if (transform.position.x - other.transform.position.x < 0)
                {
                    sens = 1;
                }
                else {
                    sens = -1;
                }

                other.GetComponent<Rigidbody2D>().AddForce(new Vector2(sens * pushX, pushY));
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
    }
}
