/*
 * Drives a ground enemy that patrols at maxSpeed in the direction sens and turns at walls or
 * ledges. It also reacts to colliders named "CibleShot" on the whatIsvridniX layers: one straight
 * above or below makes it invert its gravity and rotate 180 degrees, and one to the left or right
 * starts a horizontal dash at speedDash. Update casts the probes and sets velocity, while
 * FixedUpdate runs the damage-cooldown and stun timers. Touching the player either reports the
 * player dead through the game controller or, while the player is invincible, costs this enemy a
 * life point. At zero life points any LaunchCutscene on the object is started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BetaScript : EnemyScript
{
    /// <summary>
    /// Probe cast forward and toward the current floor side, 1 unit long; when it finds no ground,
    /// Update treats it as a ledge and turns around.
    /// </summary>
    private RaycastHit2D hit;
    /// <summary>
    /// Horizontal wall probes, 0.5 units long, cast a quarter of the sprite height above (hitWall1)
    /// and below (hitWall2) the centre.
    /// </summary>
    private RaycastHit2D hitWall1;
    private RaycastHit2D hitWall2;
    /// <summary>
    /// Four 99-unit probes on whatIsvridniX, one per direction; only a hit whose collider is named
    /// "CibleShot" triggers the flip or the dash.
    /// </summary>
    private RaycastHit2D hitvridniXGauche;
    private RaycastHit2D hitvridniXDroit;
    private RaycastHit2D hitvridniXHaut;
    private RaycastHit2D hitvridniXBas;

    private Vector2 vect;
    private bool grounded;
    private bool fallen;
    private bool stop;
    /// <summary>
    /// Recomputed every Update: true while the player is lower than the top edge of the last
    /// child's renderer bounds.
    /// </summary>
    public bool below;
    /// <summary>
    /// True only while the player is lower than the bottom edge of those bounds and the player
    /// script reports getIsCeiled().
    /// </summary>
    public bool belowCeiling;

    /// <summary>
    /// Used both as the horizontal dash speed and as the vertical speed while crossing to the
    /// opposite surface after a gravity flip.
    /// </summary>
    public float speedDash = 20f;

    private float timeElapsed = 0f;
    private float timeStop = 0f;

    public LayerMask whatIsWall;
    public LayerMask whatIsGround;
    public LayerMask whatIsvridniX;
    public Transform groundCheck;

    private bool moveCS;
    private float _timeDamage;

    private int nextTimeJump;

    private GameObject hat;

    public bool catapulted = false;
    public bool justCatapulted = false;

    private bool _isJumping = false;
    private bool _justJumped = false;
    private bool _shooting = false;
    private bool _dashH = false;

    private bool immobile = false;
    private bool wasOnTop = false;
    private bool _touchGrille;
    private bool _cooldownDamage = false;

    public int lifepoints = 1;

    private float maxSpeed2;

    private Vector2 _jumpForce = new Vector2(50, 500);

    public Animator anim;

    /// <summary>
    /// Starts at 3 and drops by one for each wall a dash runs into; at 0 the enemy stuns, and the
    /// stun timer in FixedUpdate restores it to 3.
    /// </summary>
    private int speedState = 3;

    public bool canFall = false;

    private float timeStunned;
    /// <summary>
    /// Accumulated z rotation in degrees; each gravity flip adds 180 and the total is applied as an
    /// absolute rotation.
    /// </summary>
    private int angle;
    /// <summary>
    /// Seconds the stun lasts, measured in FixedUpdate with time paused during rotations.
    /// </summary>
    public int timeStopStun;
    private bool justFliped;
    private bool _dead;

    private bool _stunned;

    private void Start()
    {
        // A sens of 0 means the direction is chosen here: Random.Range(0, 2) on ints returns 0 or
        // 1, so each direction has an even chance.
        if (sens == 0)
        {
            if (Random.Range(0, 2) == 1)
            {
                sens = -1;

                Flip(true);
            }
            else
                sens = 1;
        }
        else if (sens == -1)
        {
            Flip(true);
        }

        _isJumping = false;
        _justJumped = false;
        character = Bibliotheque.bibliotheque["character"];
        charaScript = character.GetComponent<CharacterControllerScript>();
        // The Animator, and elsewhere the Renderer used for sizes, are taken from the last
        // Transform that GetComponentsInChildren returns.
        anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();
        gameController = Bibliotheque.bibliotheque["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
        immobile = false;
        catapulted = false;
        timeElapsed = 0f;
        justCatapulted = false;
        belowCeiling = false;
        fallen = false;

        maxSpeed2 = maxSpeed + 2;
        // Continuous detection makes the physics engine check fast movement such as the dash
        // against colliders between steps.
        GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        if (maxSpeed > 0)
            anim.SetBool("Depart", true);
        anim.SetInteger("SpeedState", speedState);
        anim.SetInteger("Lifepoints", lifepoints);
        _shooting = true;

        // Integer Random.Range excludes its upper bound, so this yields 3 to 7.
        nextTimeJump = Random.Range(3,8);
    }

    private void Update()
    {
        // While the level rotates, the enemy is held still and the dash, flip and turn-around
        // checks below are all skipped.
        if (GameController.rotationNow)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
        }
        else
        {
            if (_isJumping)
            {
                // The vertical speed has the sign opposite to gravityScale, and gravityScale was
                // already negated at the flip. For example, a gravityScale of 1 becomes -1, so
                // this gives y = 20 * 1 = +20, moving toward the new floor.
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, speedDash * -GetComponent<Rigidbody2D>().gravityScale);
            }

            // Normal patrol applies only when the enemy is grounded and no catapult, fall, fresh
            // jump or dash is in progress. Landing here is also what ends the flip's vertical
            // rush.
            if ((grounded) && !justCatapulted && !fallen && !_justJumped && !_dashH)
            {
                if (!immobile)
                {
                    if (grounded)
                    {
                        _isJumping = false;
                        GetComponent<Rigidbody2D>().velocity = new Vector2(sens * maxSpeed, 0f);
                    }

                    catapulted = false;
                }
                else
                {
                    // An immobile enemy keeps its vertical velocity so it can still fall, but
                    // loses its horizontal speed.
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
                }
            }
            else if (_dashH)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(speedDash * sens, GetComponent<Rigidbody2D>().velocity.y);
            }
        }

        if (character != null && !charaScript.getIsEnded())
        {
            // Example: with a sprite 2 units high and the enemy at y = 0, below is true while the
            // player's y is under 1.
            if (character.transform.position.y < transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 2)
                below = true;
            else
                below = false;

            if (character.transform.position.y < transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 2 && charaScript.getIsCeiled())
                belowCeiling = true;
            else
                belowCeiling = false;
        }

        // Grounded means any whatIsGround collider lies within a 0.15-unit circle around
        // groundCheck.
        grounded = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x, groundCheck.position.y), .15f, whatIsGround);
        // Scaling the downward part by -gravityScale keeps this probe aimed at the floor side
        // after the enemy has flipped upside down.
        hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), new Vector2(sens, -1 * GetComponent<Rigidbody2D>().gravityScale), 1f, whatIsGround);
        hitWall1 = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 4), new Vector2(sens, 0), 0.5f, whatIsWall);
        hitWall2 = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 4), new Vector2(sens, 0), 0.5f, whatIsWall);
        Debug.DrawLine(new Vector2(transform.position.x, transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 2.25f), new Vector2(transform.position.x + sens, transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 2.25f), Color.red);
        Debug.DrawLine(new Vector2(transform.position.x, transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 3), new Vector2(transform.position.x + sens, transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y / 3), Color.red);
        
        hitvridniXHaut = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), new Vector2(0, 1), 99, whatIsvridniX);
        hitvridniXBas = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), new Vector2(0, -1), 99, whatIsvridniX);
        // The side probes start 0.25 units toward the current floor side, so they are offset in
        // opposite directions before and after a flip.
        hitvridniXGauche = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + GetComponent<Rigidbody2D>().gravityScale * -0.25f), new Vector2(-1, 0), 99, whatIsvridniX);
        hitvridniXDroit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y + GetComponent<Rigidbody2D>().gravityScale * -0.25f), new Vector2(1, 0), 99, whatIsvridniX);

        // A wall ahead or a missing floor ahead turns the enemy around, but only while it is
        // grounded, free to move and not falling or being catapulted.
        if ((hitWall1 || hitWall2 || !hit))
        {
            if (grounded && !immobile && !catapulted && !fallen && !GameController.rotationNow)
            {
                if (_dashH)
                {
                    // Only a wall ends a dash with a penalty; a ledge just ends it. Example:
                    // maxSpeed 3 becomes 1.5 and then 0.75, and the third wall brings speedState
                    // to 0 and starts GoStun.
                    if(hitWall1 || hitWall2)
                    {
                        speedState--;
                        anim.SetInteger("SpeedState", speedState);
                        maxSpeed /= 2;

                        if (speedState == 0)
                        {
                            StartCoroutine(GoStun());
                        }
                    }
                    
                }

                _dashH = false;
                Flip(false);
            }
        }

        if ((hitvridniXHaut && hitvridniXHaut.collider.name == "CibleShot") || (hitvridniXBas && hitvridniXBas.collider.name == "CibleShot"))
        {
            // Requiring speedState != 0 keeps a stunned enemy from flipping. Requiring grounded
            // means it flips only from a surface.
            if (!_isJumping && !_dashH && speedState != 0 && grounded && !GameController.rotationNow)
            {
                _isJumping = true;
                // _justJumped keeps the patrol branch from clearing _isJumping at once while the
                // enemy is still grounded on its starting surface; CooldownJump clears it after
                // 0.1 s.
                _justJumped = true;
                GetComponent<Rigidbody2D>().gravityScale *= -1;
                angle += 180;
                transform.rotation = Quaternion.Euler(0f, 0f, angle);

                StartCoroutine(CooldownJump());
            }
        }

        if ((hitvridniXGauche && hitvridniXGauche.collider.name == "CibleShot") || (hitvridniXDroit && hitvridniXDroit.collider.name == "CibleShot"))
        {
            if (!_isJumping && !_dashH && speedState != 0 && grounded && !GameController.rotationNow)
            {
                // A negative quotient means the player is behind the enemy. For example, with sens
                // 1, the enemy at x 0 and the player at x -3, -3 / 1 < 0, so it turns before
                // dashing.
                if (((character.transform.position.x - transform.position.x)/sens) < 0)
                {
                    Flip(false);
                }

                _dashH = true;
            }
        }
    }

    private void FixedUpdate()
    {
        // The damage cooldown counts up only while the enemy is alive and the level is not
        // rotating, and it releases the enemy after 5 seconds.
        if(_cooldownDamage && !_dead)
        {
            if (!GameController.rotationNow)
            {
                _timeDamage += Time.fixedDeltaTime;
            }

            if (_timeDamage > 5f)
            {
                _timeDamage = 0f;
                anim.SetBool("Stunned", false);
                _cooldownDamage = false;
                immobile = false;
            }
        }

        if (character.GetComponent<CharacterControllerScript>().GetInvincible())
        {
            // While the player is invincible and ahead of the enemy, a turn away is scheduled
            // once; justFliped blocks further scheduling until LaunchFlip runs.
            if (((character.transform.position.x - transform.position.x) / sens) > 0 && !justFliped && !immobile)
            {
                justFliped = true;
                StartCoroutine(LaunchFlip(true));
            } 
        }
        else
        {
            // Once the player is no longer invincible, the timer jumps to 5, so on the next fixed
            // step the check above exceeds 5 and ends any damage cooldown.
            _timeDamage = 5f;
        }

        anim.SetBool("Ground", grounded);

        if (_stunned)
        {
            if (!GameController.rotationNow)
            {
                timeStunned += Time.fixedDeltaTime;
            }

            // When the stun time runs out, speed and animation return to their full state with
            // maxSpeed 3.
            if (timeStunned > timeStopStun)
            {
                speedState = 3;
                anim.SetInteger("SpeedState", speedState);
                anim.SetBool("Damage", false);
                _stunned = false;
                maxSpeed = 3f;
                timeStunned = 0f;
            }
        }
    }

    // Wait a moment, then flip depending on the character's position
    IEnumerator LaunchFlip(bool invicible)
    {
        // The invincible case reacts after 0.2 s, and the other case after 1 s.
        if (invicible)
        {
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }
        
        justFliped = false;
        // The direction is read back from the horizontal scale, cast to int.
        sens = (int) transform.localScale.x;

        // An invincible player makes the enemy turn away when the player is ahead; otherwise it
        // turns to face a player who is behind.
        if (invicible)
        {
            if (((character.transform.position.x - transform.position.x) / sens) > 0)
            {
                Flip(false);
            }
        } 
        else
        {
            if (((character.transform.position.x - transform.position.x) / sens) < 0)
            {
                Flip(false);
            }
        }

    }

    IEnumerator PutBackStraight()
    {
        yield return new WaitForSeconds(0.02f);
        // After 0.02 s this rotates the enemy by -45 degrees around z.
        transform.Rotate(new Vector3(0, 0, -45));
    }

    // Add jumpforce to enemy
    void Jump(Vector2 jumpforce)
    {
        _isJumping = true;
        _justJumped = true;
        // The horizontal part of the force follows sens, and the vertical part is applied as
        // given.
        GetComponent<Rigidbody2D>().AddForce(new Vector2(jumpforce.x * sens, jumpforce.y));
        StartCoroutine(CooldownJump());
    }

    IEnumerator CooldownJump()
    {
        yield return new WaitForSeconds(0.1f);
        _justJumped = false;
    }

    IEnumerator GoStun()
    {
        _stunned = true;
        yield return new WaitForSeconds(3f);

        // Speed drops to 0 only if the stun is still active after 3 s; the FixedUpdate timer may
        // already have ended it.
        if (_stunned)
        {
            maxSpeed = 0;
        }
    }

    // If trigger 28 which is the hitbox to pass through go up no collision
    // Else stop no collision
    void OnTriggerStay2D(Collider2D other)
    {
        // The collision setting is applied between every Collider2D on this object and the
        // collider on the trigger's parent.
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

        if (other.tag == "Player")
        {

            // Contact during the damage cooldown does nothing, whether or not the player is
            // invincible.
            if (!other.gameObject.GetComponent<CharacterControllerScript>().GetInvincible() && _cooldownDamage == false)
            {
                gameControllerScript.setCharaIsDead(true);
                SoundScript.instance.PlaySound("end_failure");
            }
            else
            {
                if (_cooldownDamage == false)
                {
                    
                    // When this hit will take the last life point, the player's invincibility is
                    // switched off first, through the player script.
                    if (lifepoints == 1)
                    {
                        other.gameObject.GetComponent<CharacterControllerScript>().StartInvicible(false);
                        other.gameObject.GetComponent<CharacterControllerScript>().DisplayInvicible(false);

                        
                        
                    }

                    TakeDamage();
                }
            }
        }

        // While fallen, the first contact with a "Walls" or "Traversable" object ends the fall,
        // and it costs a life point only if the enemy is stunned.
        if (fallen)
        {
            if (!GameController.rotationNow)
            {
                if (other.tag == "Walls" || other.tag == "Traversable")
                {
                    if (_stunned)
                    {
                        lifepoints--;
                        anim.SetInteger("Lifepoints", lifepoints);
                        anim.SetBool("Damage", true);
                        if (lifepoints == 0)
                        {
                            immobile = true;
                            GetComponent<Rigidbody2D>().gravityScale = 0f;
                            GetComponent<Rigidbody2D>().velocity = new Vector2();
                            GetComponent<Collider2D>().enabled = false;
                            // The third Transform from the end of the child list is deactivated.
                            GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 3].gameObject.SetActive(false);

                            if (GetComponent<LaunchCutscene>() != null)
                            {
                                GetComponent<LaunchCutscene>().LaunchCS();
                            }

                            // Destroy on a component removes only this script, at the end of the
                            // frame, so the assignment after it still runs.
                            Destroy(this);
                            _dead = true;
                        }
                        else
                        {
                            // A stunned enemy that survives restarts its stun time, and
                            // CooldownDamage restores full speed after 1 s.
                            timeStunned = 0f;
                            StartCoroutine(CooldownDamage());
                        }
                    }

                    fallen = false;
                }
               
            }
            
        }
    }

    IEnumerator CooldownDamage()
    {

        yield return new WaitForSeconds(1f);
        anim.SetBool("Damage", false);
        anim.SetInteger("SpeedState", 3);
        _stunned = false;
        speedState = 3;
        maxSpeed = 3f;
    }

    /// <summary>
    /// Freezes the enemy and starts the 5-second cooldown that FixedUpdate counts. When life
    /// reaches 0, _dead stops that timer, so the enemy stays immobile.
    /// </summary>
    public void TakeDamage()
    {
        anim.SetBool("Stunned", true);
        _cooldownDamage = true;
        _timeDamage = 0f;
        immobile = true;
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        lifepoints--;
        anim.SetInteger("Lifepoints", lifepoints);
        if (lifepoints == 0)
        {
            if (GetComponent<LaunchCutscene>() != null)
            {
                GetComponent<LaunchCutscene>().LaunchCS();
            }

            _dead = true;
        }
           
    }

    public bool getImmobile()
    {
        return immobile;
    }

    public void setImmobile(bool value)
    {
        immobile = value;
        // Changing the immobile flag also resets timeElapsed to 0.
        this.timeElapsed = 0f;
    }

    public void SetMoveCS(bool value)
    {
        moveCS = value;
    }

    public void SetFallen(bool value)
    {
        fallen = value;
    }

    public bool GetFallen()
    {
        return fallen;
    }

    public bool GetCooldownDamage()
    {
        return _cooldownDamage;
    }

    public void SetAngle(int value)
    {
        // Sets the base that the next gravity flip adds 180 degrees to.
        angle = value;
    }
}
