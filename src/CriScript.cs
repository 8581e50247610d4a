/*
 * Each physics step pins this object at local (25, 0.25) under its parent; while a WindTarget
 * trigger stays inside it, the target's parent rigidbody is moved along the character's running
 * direction.
 */
using UnityEngine;

public class CriScript : MonoBehaviour {

    public float maxWindSpeed = 3f;

    void FixedUpdate()
    {
        transform.localPosition = new Vector2(25f, 0.25f);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag.Equals("WindTarget"))
        {
            // Moves by maxWindSpeed/10 per callback, which is 0.3 units with the default of 3.
            other.transform.parent.GetComponent<Rigidbody2D>().MovePosition(new Vector2(other.transform.position.x + maxWindSpeed / 10 * transform.parent.GetComponent<CharacterControllerScript>().getSpeedDirection(), other.transform.position.y));
        }
    }
}
