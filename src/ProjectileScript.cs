/*
 * A projectile that moves at the fixed velocity direction except while GameController.rotationNow
 * is set. On touching the "Player" tag it kills the character, plays the failure sound and removes
 * itself. Otherwise it removes itself after 40 s, and retries every 2 s while a rotation is in
 * progress.
 */
using System.Collections;
using UnityEngine;

public class ProjectileScript : MonoBehaviour
{
    public Vector2 direction;
    GameObject gameController;
    GameController gameControllerScript;
    SoundScript soundScript;

    void Start()
    {
        gameController = Bibliotheque.bibliotheque ["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque ["soundScript"].GetComponent<SoundScript>();
        StartCoroutine(DestroyProjectile(40));
    }

    void Update()
    {
        // The velocity is reapplied every frame, so collisions or gravity can't change its course.
        // During a rotation it is not reapplied.
        if(!GameController.rotationNow)
        {
            GetComponent<Rigidbody2D>().velocity = direction;
        }
    }

    void OnTriggerEnter2D (Collider2D other)
    {
        if (other.tag == "Player") {
            gameControllerScript.setCharaIsDead(true);
            soundScript.PlaySound("end_failure", -1, 0);
            Destroy(gameObject);
        }
    }

    public void SetDirection(Vector2 vectorValue)
    {
        direction = vectorValue;
    }

    /// <summary>
    /// If the timer runs out mid-rotation, a new 2 s wait is chained, so the projectile is never
    /// destroyed during a rotation.
    /// </summary>
    IEnumerator DestroyProjectile(int value)
    {
        yield return new WaitForSeconds(value);
        if (!GameController.rotationNow) {
            Destroy(gameObject);
        } else {
            StartCoroutine(DestroyProjectile(2));
        }
    }
}
