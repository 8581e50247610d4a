/*
 * Drives a patrolling foe. Each Update it walks at sens times maxSpeed while standing on ground or
 * on another enemy, and uses short raycasts to spot a ledge or wall ahead and turn around. When
 * _attack is set and a ray in the facing direction hits the whatIsvridniX layer, it throws a lance
 * prefab toward the character. FixedUpdate counts walking time toward a StopHoop pause, and
 * freezes the foe for five seconds after more than five flips without a CheckBugFlip reset in
 * between. The immobile flag is shared by shooting, pauses, the flip freeze, GetUp, setImmobile
 * and GoImmobile, and it stops horizontal movement on the ground.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GardeMobile : EnemyScript
{
    private RaycastHit2D hit;
    private RaycastHit2D hitWall1;
    private RaycastHit2D hitWall2;
    private RaycastHit2D hitvridniX1;
    private RaycastHit2D hitvridniX2;
    private RaycastHit2D hitvridniX3;
    private Vector2 vect;
    private bool grounded;
    /// <summary>
    /// True when the groundCheck circle overlaps whatIsEnemy; the foe then walks at maxSpeed2
    /// instead of maxSpeed.
    /// </summary>
    private bool enemyBelow;
    /// <summary>
    /// While set, Update applies no walking velocity and no attack starts; only a trigger with a
    /// Walls or Traversable collider clears it, through GetUp.
    /// </summary>
    private bool fallen;
    private bool stop;
    public LayerMask whatIsWall;
    public LayerMask whatIsGround;
    public LayerMask whatIsEnemy;
    public LayerMask whatIsvridniX;
    public Transform groundCheck;

    public bool below;
    public bool belowCeiling;
    public bool stopRandom;
    public int timeMaxStop = 5;
    private float timeElapsed;
    private float timeStop;
    public bool stopMarche = true;
    private bool moveCS;
    public bool _flip = true;

    private GameObject bouche;
    private GameObject body1;
    private GameObject body2;
    private GameObject hat;

    public bool catapulted;
    public bool justCatapulted;
    private bool immobile;
    private bool wasOnTop;
    /// <summary>
    /// Set in Start to maxSpeed + 2 and used only while standing on another enemy.
    /// </summary>
    private float maxSpeed2;

    public Animator anim;
    public bool canFall;

    /// <summary>
    /// Flips counted since the last CheckBugFlip reset; FixedUpdate freezes the foe once it exceeds
    /// 5.
    /// </summary>
    private int cptFlip;

    private GameObject _lance;
    public float _forceLancer1;
    public float _forceLancer2;
    private Vector3 _cible;
    /// <summary>
    /// Guard that allows one throw per CooldownShoot period of 0.3 seconds.
    /// </summary>
    private bool _shoot;
    private bool _isShooting;
    public bool _attack;

    // Use this for initialization
    void Start()
    {
        // A sens of 0 picks a random facing: Random.Range(0, 2) returns 0 or 1, so each side has
        // an even chance, and Flip(true) turns the sprite when the result is -1.
        if (sens == 0)
        {
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                sens = -1;
                Flip(true);
            }
            else
            {
                sens = 1;
            }
        }
        else
        {
            if (sens == -1)
            {
                Flip(true);
            }
        }
        if (stopRandom)
        {
            // The integer Range excludes its upper bound, so the pause interval becomes 6 to 9.
            timeMaxStop = UnityEngine.Random.Range(6, 10);
        }
        character = Bibliotheque.bibliotheque["character"];
        charaScript = character.GetComponent<CharacterControllerScript>();
        // The deepest child Transform (the last one in the array) holds the Animator; Update also
        // reads its Renderer bounds for every probe size.
        anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();
        gameController = Bibliotheque.bibliotheque["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
        immobile = false; catapulted = false;
        timeElapsed = 0; justCatapulted = false; belowCeiling = false; enemyBelow = false; fallen = false;
        maxSpeed2 = maxSpeed + 2;
        GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        if (maxSpeed > 0)
        {
            anim.SetBool("Depart", true);
        }
        // Index 0 of GetComponentsInChildren is this object's own Transform, so indices 1 to 3 are
        // the first three descendants in hierarchy order; body2 starts hidden until
        // ChangeBody(true).
        bouche = GetComponentsInChildren<Transform>()[1].gameObject;
        body1 = GetComponentsInChildren<Transform>()[2].gameObject;
        body2 = GetComponentsInChildren<Transform>()[3].gameObject;
        body2.SetActive(false);

        _lance = Resources.Load("Prefabs/Foes/LanceFleur") as GameObject;

    }

    // Update is called once per frame
    private void Update()
    {
        anim.SetBool("Ground", grounded);
        anim.SetInteger("EtatSaut", (int)GetComponent<Rigidbody2D>().velocity.y);

        if (GameController.rotationNow)
        {
            // During a world rotation the body is held fully still, and the walking logic below is
            // skipped for that frame.
            GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        }
        else
        {


            // Walking velocity is applied only when something is underfoot and the foe is neither
            // catapulted nor fallen; vertical velocity is always kept.
            if ((grounded || enemyBelow) && !justCatapulted && !fallen)
            {
                if (!immobile)
                {

                    if (grounded)
                    {
                        // After walking on another enemy, the first frame back on plain ground
                        // turns the foe around once.
                        if (wasOnTop)
                        {
                            Flip(false);
                            wasOnTop = false;
                        }
                        GetComponent<Rigidbody2D>().velocity = new Vector2(sens * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);


                    }
                    if (enemyBelow)
                    {
                        wasOnTop = true;
                        GetComponent<Rigidbody2D>().velocity = new Vector2(sens * maxSpeed2, GetComponent<Rigidbody2D>().velocity.y);
                    }
                    // Landing and walking again ends the catapulted state set from outside.
                    catapulted = false;
                }
                else { GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y); }


            }
            else
            {

                // In the air, horizontal speed is zeroed so the foe drops straight, unless it was
                // catapulted, in which case the launch velocity is kept.
                if (!catapulted)
                {

                    if (!justCatapulted)
                    {
                        GetComponent<Rigidbody2D>().velocity = new Vector2(0f, GetComponent<Rigidbody2D>().velocity.y);
                    }

                }
            }
        }

        if (character != null && !charaScript.getIsEnded())
        {
            // below compares the character's y with the top of this foe: with a renderer height of
            // 2, below holds while the character is under transform.y + 1.
            if (character.transform.position.y < transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 2)
            {
                below = true;
            }
            else
            {
                below = false;
            }
            // belowCeiling uses the bottom edge instead (transform.y - half height) and also
            // requires the character to report a ceiling contact.
            if (character.transform.position.y < transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 2 && charaScript.getIsCeiled())
            {
                belowCeiling = true;
            }
            else
            {
                belowCeiling = false;
            }
        }

        // Both circles share the same centre, 0.1 above groundCheck, and radius 0.1, and differ
        // only in layer mask.
        grounded = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x, groundCheck.position.y + 0.1f), 0.1f, whatIsGround);
        enemyBelow = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x, groundCheck.position.y + 0.1f), 0.1f, whatIsEnemy);
        // Ledge probe: a 0.2-long ray from slightly ahead of and below the centre, pointing
        // forward and down; when it finds no ground, the foe counts as at an edge.
        hit = Physics2D.Raycast(new Vector2(transform.position.x + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.x / 2.5f * sens, transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 2.5f), new Vector2(GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.x / 8f * sens, -GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 5f), 0.2f, whatIsGround);
        // Wall probes start a full renderer width ahead, at a quarter height above and below the
        // centre, and are only 0.01 long.
        hitWall1 = Physics2D.Raycast(new Vector2(transform.position.x + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.x * sens, transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 4), new Vector2((GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.x / 2f) * sens, 0), 0.01f, whatIsWall);
        hitWall2 = Physics2D.Raycast(new Vector2(transform.position.x + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.x * sens, transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 4), new Vector2((GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.x / 2f) * sens, 0), 0.01f, whatIsWall);
        // Three 5-unit rays in the facing direction, at y + 0.25, y and y - 0.25, detect the
        // target for the attack.
        hitvridniX1 = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y+0.25f), new Vector2(sens, 0), 5 , whatIsvridniX);
        hitvridniX2 = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y - 0.25f), new Vector2(sens, 0), 5, whatIsvridniX);
        hitvridniX3 = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), new Vector2(sens, 0), 5, whatIsvridniX);

        Debug.DrawLine(new Vector2(transform.position.x, transform.position.y + 0.25f), new Vector2(transform.position.x + sens * 5, transform.position.y + 0.25f), Color.blue);
        Debug.DrawLine(new Vector2(transform.position.x, transform.position.y - 0.25f), new Vector2(transform.position.x + sens * 5,transform.position.y-0.25f), Color.blue);
        Debug.DrawLine(new Vector2(transform.position.x, transform.position.y  ), new Vector2(transform.position.x + sens *5, transform.position.y ), Color.blue);

        if (_attack)
        {
            if (hitvridniX1 || hitvridniX2 || hitvridniX3)
            {
                if (!fallen && !character.GetComponent< CharacterControllerScript>().GetHiding())
                {
                    _isShooting = true;
                    // _shoot stays true until CooldownShoot clears it 0.3 seconds later, so
                    // repeated sightings within that window throw nothing. immobile holds the foe
                    // still during the throw.
                    if (!_shoot)
                    {
                        _shoot = true;
                        // The aim vector runs from this foe to the character, in world units.
                        _cible = character.transform.position - transform.position;

                        CalculateAngle(_cible, character);
                        anim.SetBool("Attack", true);
                        immobile = true;
                        StartCoroutine(CooldownShoot());

                    }
                    
                } 
            }
             // _isShooting is cleared only when all three rays miss; a fallen or hiding target
             // leaves it unchanged.
             if(!hitvridniX1 && !hitvridniX2 && !hitvridniX3)
                {
                    _isShooting = false;
                }
        }
        // The foe turns at a ledge (unless canFall) or at a wall, but only while standing on
        // ground and free to move.
        if ((!hit && !canFall)|| hitWall1 || hitWall2)
        {
            if (grounded && !immobile && !catapulted && !fallen && _flip && !immobile && !GameController.rotationNow && !enemyBelow)
            {
                Flip(false);

                cptFlip++;


                // Each flip schedules its own reset, so cptFlip only exceeds 5 when six flips
                // happen within half a second of one another.
                StartCoroutine(CheckBugFlip());

            }


        }
    }

    private void FixedUpdate()
    {
        if (stopMarche)
        {
            if (!immobile && maxSpeed != 0)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so timeStop
                // accumulates seconds of walking.
                timeStop += Time.deltaTime;
            }
            else
            {
                if (grounded && !fallen)
                {
                    // When paused or with zero speed on the ground, the body is stopped on both
                    // axes.
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                }
            }

            if (timeStop > timeMaxStop)
            {
                // StopHoop zeroes timeStop before its first yield, so only one pause starts per
                // overrun.
                StartCoroutine(StopHoop());
            }
        }
        if (cptFlip > 5)
        {
            // cptFlip is reset here so the five-second Restart starts only once.
            maxSpeed = 0;
            immobile = true;
            anim.SetBool("Depart", false);
            cptFlip = 0;
            StartCoroutine(Restart());
        }
    }


    private IEnumerator CooldownShoot()
    {
        yield return new WaitForSeconds(0.3f);
        _shoot = false;
        immobile = false;
    }

    /// <summary>
    /// angle is the deviation of the aim from vertical, in degrees: for a vector of (3, 4), hypo is
    /// 5 and asin(0.6) gives about 36.87.
    /// </summary>
    private void CalculateAngle(Vector2 velocity, GameObject cible)
    {
        float forcelancer = 0;
        float height = Mathf.Abs(velocity.y);
        float width = Mathf.Abs(velocity.x);
        float hypo = Mathf.Sqrt(Mathf.Pow(height, 2) + Mathf.Pow(width, 2));
        float angle = 360 / (2 * Mathf.PI) * Mathf.Asin(width / hypo);

        float dif = Mathf.Abs(Mathf.Abs(velocity.x) - Mathf.Abs(velocity.y));

        _cible = velocity;
        // Every throw from this foe uses _forceLancer1 and a torque of 5.
        forcelancer = _forceLancer1;
        

        LaunchLance(_cible, angle, forcelancer, 5, gameObject);
    }


    public void LaunchLance(Vector2 cible, float angle, float forcelancer, int rotationlancer, GameObject parent)
    {
        // The torque sign is inverted when facing right, so the spin follows the facing.
        if (sens == 1)
        {
            rotationlancer = -rotationlancer;
        }

        // The lance spawns 0.5 above the foe and 5 further along z.
        GameObject lanceClone = Instantiate(_lance, new Vector3(transform.position.x, transform.position.y+0.5f, transform.position.z + 5), transform.rotation);
        lanceClone.transform.localScale = new Vector3(1f, 1, 1);
        RotateImage(cible, lanceClone, angle);
        lanceClone.GetComponent<Rigidbody2D>().gravityScale = 1;
        // The force scales with the CalcDirection result, whose larger component has magnitude 1,
        // so a diagonal throw pushes up to about 1.41 times harder than a straight one.
        lanceClone.GetComponent<Rigidbody2D>().AddForce(CalcDirection(cible) * forcelancer);
        lanceClone.GetComponent<Rigidbody2D>().AddTorque(rotationlancer);

    }



    /// <summary>
    /// Divides both components by the larger absolute component: (3, -6) becomes (0.5, -1).
    /// </summary>
    private Vector2 CalcDirection(Vector2 cible)
    {
        Vector2 direction;
        direction = new Vector2();

        Vector2 vector_final = cible;
        if (Mathf.Abs(vector_final.x) > Mathf.Abs(vector_final.y))
        {
            direction.x = vector_final.x / Mathf.Abs(vector_final.x);
            direction.y = vector_final.y / Mathf.Abs(vector_final.x);

        }
        else if (Mathf.Abs(vector_final.x) <= Mathf.Abs(vector_final.y))
        {
            direction.x = vector_final.x / Mathf.Abs(vector_final.y);
            direction.y = vector_final.y / Mathf.Abs(vector_final.y);
        }

        return direction;
    }

    /// <summary>
    /// Each quadrant branch turns the lance to the aim vector's angle from the +x axis: (3, 4) with
    /// angle 36.87 gives 90 - 36.87 = 53.13 degrees, and (-3, -4) gives -126.87. Resetting the
    /// rotation first keeps Rotate from adding to the spawn rotation.
    /// </summary>
    private void RotateImage(Vector2 velocity, GameObject lanceClone, float angle)
    {
        lanceClone.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        if (velocity.x < 0 && velocity.y >= 0) { lanceClone.transform.Rotate(new Vector3(0, 0, 90 + angle)); }
        if (velocity.x >= 0 && velocity.y >= 0) { lanceClone.transform.Rotate(new Vector3(0, 0, 90 - angle)); }
        if (velocity.x < 0 && velocity.y < 0) { lanceClone.transform.Rotate(new Vector3(0, 0, -90 - angle)); }
        if (velocity.x >= 0 && velocity.y < 0) { lanceClone.transform.Rotate(new Vector3(0, 0, -90 + angle)); }

    }



    IEnumerator Restart()
    {
        yield return new WaitForSeconds(5f);
        // The walking speed is restored as 2, whatever maxSpeed was before the freeze.
        maxSpeed = 2;
        immobile = false;
        anim.SetBool("Depart", true);
    }

    IEnumerator CheckBugFlip()
    {
        yield return new WaitForSeconds(0.5f);
        cptFlip = 0;
    }

    IEnumerator PutBackStraight()
    {
        yield return new WaitForSeconds(0.02f);
        transform.Rotate(new Vector3(0f, 0f, -45f));
    }
    /// <summary>
    /// true shows body2 and hides bouche and body1; false does the reverse. Both stop the foe by
    /// zeroing maxSpeed, which WaitGetUp restores after a GetUp.
    /// </summary>
    public void ChangeBody(bool value)
    {
        maxSpeed = 0;
        bouche.SetActive(!value);
        body1.SetActive(!value);
        body2.SetActive(value);

    }

    /// <summary>
    /// Pauses for 2 seconds. Normally the foe then turns with even chance. With bulle set, it
    /// instead forces the scale sign to match sens: sens -1 with scale.x 1 becomes -1.
    /// </summary>
    public IEnumerator StopHoop(bool bulle = false)
    {
        anim.SetBool("Depart", false);
        immobile = true;
        timeStop = 0;
        yield return new WaitForSeconds(2);
        anim.SetBool("Depart", true);
        if (!bulle)
        {
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                Flip(false);
            }
        }
        else { 
        Vector3 theScale = transform.localScale;
        if ((sens == -1 & theScale.x == 1) || (sens == 1 & theScale.x == -1))
        {
            theScale.x *= -1;
        }
        transform.localScale = theScale;
        }
        // A new interval is drawn after each pause only when stopRandom is set.
        if (stopRandom) { timeMaxStop = UnityEngine.Random.Range(6, 10); }
        immobile = false;

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (fallen)
        {
            if (other.tag == "Walls" || other.tag == "Traversable")
            {
                GetUp();
            }
        }
        if (other.gameObject.layer == 28)
        {
            // Collision between body1's colliders and the other object's parent collider stays on
            // only while that object is below groundCheck. Otherwise it is ignored, so the foe
            // passes through it from below or the side.
            if (other.transform.position.y < groundCheck.position.y)
            {
                foreach (Collider2D collider in body1.GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(collider, other.transform.parent.GetComponent<Collider2D>(), false);
                }
            }
            else
            {
                foreach (Collider2D collider in body1.GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(collider, other.transform.parent.GetComponent<Collider2D>(), true);
                }
            }
        }

    }
    /// <summary>
    /// Repeats the same choice every physics step while the overlap lasts, so it follows the two
    /// objects' relative heights.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.layer == 28)
        {

            if (other.transform.position.y < groundCheck.position.y)
            {
                foreach (Collider2D collider in body1.GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(collider, other.transform.parent.GetComponent<Collider2D>(), false);
                }
            }
            else
            {
                foreach (Collider2D collider in body1.GetComponents<Collider2D>())
                {
                    // IgnoreCollision without a third argument ignores the pair.
                    Physics2D.IgnoreCollision(collider, other.transform.parent.GetComponent<Collider2D>());
                }
            }

        }

    }

    /// <summary>
    /// fallen is cleared at once, but speed and movement return only through WaitGetUp, 0.5 and
    /// 0.55 seconds later.
    /// </summary>
    void GetUp()
    {

        ChangeBody(false);

        fallen = false;
        anim.SetBool("Depart", true);
        anim.SetBool("Chute", false);
        StartCoroutine(WaitGetUp());
    }
    IEnumerator WaitGetUp()
    {
        yield return new WaitForSeconds(0.5f);
        maxSpeed = 2;
        yield return new WaitForSeconds(0.05f);
        immobile = false;
    }

    public bool getImmobile()
    {
        return immobile;
    }

    public void setImmobile(bool value)
    {
        immobile = value;
        timeElapsed = 0;
    }


    public void SetMoveCS(bool value)
    {
        moveCS = value;
    }



    /// <summary>
    /// Sets immobile after a delay; callers must run it with StartCoroutine.
    /// </summary>
    public IEnumerator GoImmobile(bool value, float waitValue = 0.1f)
    {
        yield return new WaitForSeconds(waitValue);
        immobile = value;
    }


    public void SetFallen(bool value)
    {
        fallen = value;
    }
    public bool GetFallen()
    {
        return fallen;
    }

    /// <summary>
    /// Reflects whether the attack rays still see the target, as kept by Update.
    /// </summary>
    public bool GetIsShooting()
    {
        return _isShooting;
    }

}
