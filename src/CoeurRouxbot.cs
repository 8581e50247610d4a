/*
 * A heart that flies to a set spot and then chases the character, killing them on contact. One
 * second after Start it moves to the point given by SetTarget and snaps onto it when close. One
 * second later, LetsGo turns on its colliders and sets go. From then on FixedUpdate steers it
 * toward the character unless the character is dead, a rotation is running, or SetFollow has
 * cleared _follow. Overlap checks against two layer masks either kill the player or destroy the
 * heart.
 */
using UnityEngine;
using System.Collections;

public class CoeurRouxbot : MonoBehaviour
{

    Transform leader;
    Vector2 dir;

    GameObject gameController;
    GameController gameControllerScript;
    SoundScript soundScript;

    bool go;
    bool playerDead;

    bool _follow;
    bool _first;
    public LayerMask vridnix;
    public LayerMask walls;

    /// <summary>
    /// Stays (0, 0) unless SetTarget runs before LetsFirst sets _first.
    /// </summary>
    Vector2 _posFirstTarget;

    public float speed;

    Vector2 newDir = new Vector2();
    // Use this for initialization
    void Start()
    {
        gameController = Bibliotheque.bibliotheque["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();

        leader = Bibliotheque.bibliotheque["character"].transform;

        go = false;
        _follow = true;
        _first = false;

        StartCoroutine(LetsFirst());
    }

    void FixedUpdate()
    {
        if (_first)
        {
            // Keeps stepping 0.22 units per physics step while off by more than 0.05 on either
            // axis, then snaps exactly onto the target.
            if (transform.position.x < _posFirstTarget.x - 0.05f || transform.position.x > _posFirstTarget.x + 0.05f || transform.position.y < _posFirstTarget.y - 0.05f || transform.position.y > _posFirstTarget.y + 0.05f)
            {
                transform.position = Vector3.MoveTowards(transform.position, _posFirstTarget, 0.22f);
            }
            else
            {
                transform.position = _posFirstTarget;
                _first = false;
                StartCoroutine(LetsGo());
            }
        }

        if (!gameControllerScript.getCharaIsDead() && leader != null && go && !GameController.rotationNow && _follow)
        {
            dir = leader.position - transform.position;

            // Scales the offset so its larger axis becomes ±1; for example, (4, -2) gives (1,
            // -0.5). When both axes are equal in size, including a zero offset, neither branch
            // runs and newDir keeps its last value.
            if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
            {
                newDir.x = dir.x / Mathf.Abs(dir.x);
                newDir.y = dir.y / Mathf.Abs(dir.x);

            }
            else if (Mathf.Abs(dir.x) < Mathf.Abs(dir.y))
            {
                newDir.x = dir.x / Mathf.Abs(dir.y);
                newDir.y = dir.y / Mathf.Abs(dir.y);
            }

            // Inside FixedUpdate, Time.deltaTime is the fixed step. Velocity is only written here,
            // so while _follow is false the body keeps its last velocity unless physics changes
            // it.
            GetComponent<Rigidbody2D>().velocity = newDir * speed * Time.deltaTime;     
        }

        if (!gameControllerScript.getCharaIsDead() && leader != null && go && !GameController.rotationNow)
        {
            // playerDead makes the kill run once and, after that, also stops the wall check from
            // destroying the heart.
            if (Physics2D.OverlapCircle(transform.position, .15f, vridnix) && !playerDead)
            {

                playerDead = true;
                KillThePlayer();
            }

            if (Physics2D.OverlapCircle(transform.position, .15f, walls) && !playerDead)
            {          
                Destroy(this.gameObject);
            }
        }
    }

    IEnumerator LetsFirst()
    {
        yield return new WaitForSeconds(1f);
        _first = true;
    }

    IEnumerator LetsGo()
    {
        yield return new WaitForSeconds(1f);

        foreach (Collider2D myCollider in GetComponents<Collider2D>())
        {
            myCollider.enabled = true;
        }
        go = true;
    }

    public IEnumerator ReFollow()
    {
        yield return new WaitForSeconds(0f);
        _follow = true;
    }

    public void SetTarget(GameObject obj)
    {
        _posFirstTarget = obj.transform.position;
    }

    private void KillThePlayer()
    {
        soundScript.PlaySound("end_failure", -1f, 0f);
        gameControllerScript.setCharaIsDead(true);
    }

    public void SetFollow(bool value)
    {
        _follow = value;
    }
}
