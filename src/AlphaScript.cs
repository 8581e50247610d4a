/*
 * Drives a patrolling enemy that walks in the direction held in sens, hops over low obstacles,
 * jumps at random intervals, fires missiles aimed at the character and reacts to contact with that
 * character. Update sets velocity from the state flags, then refreshes the ground check and wall
 * raycasts that the next frames rely on. FixedUpdate runs the jump, stun and shoot timers and
 * turns the body toward or away from the character. Coroutines chain the shot: LaunchMissile, then
 * CreateMissile, then CooldownShoot. The flags immobile, _waitIdle and _cooldownDamage are shared
 * by all of these and decide which movement and timer branches run. sens, maxSpeed and Flip come
 * from EnemyScript.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlphaScript : EnemyScript
{
    /// <summary>
    /// Hits left before death; TakeDamage triggers death only when the count reaches exactly zero.
    /// </summary>
    public int lifepoints = 1;
    public LayerMask whatIsWall;
    public LayerMask whatIsGround;
    private RaycastHit2D hit, hitWall1, hitWall2, checkJump1, checkJump2;
    private Vector2 vect;
    private bool grounded, fallen, stop;
    [HideInInspector] public bool below, belowCeiling;
    private float timeElapsed, timeStop;
    public Transform groundCheck;
    public int speedMissile;
    private bool moveCS;
    private float _timeDamage;
    private int nextTimeJump;
    /// <summary>
    /// Base jump impulse; the x part is multiplied by sens in Jump, so a left-facing body gets
    /// (-50, 500).
    /// </summary>
    private Vector2 _jumpForce = new Vector2(50f, 500f);
    private GameObject hat;
    [HideInInspector] public bool catapulted;
    [HideInInspector] public bool justCatapulted;
    private bool _isJumping, _justJumped;
    private bool _shooting;
    private bool immobile;
    private bool wasOnTop;
    private bool _touchGrille;
    /// <summary>
    /// True while stunned after a hit; it blocks movement, shooting, random jumps and further
    /// contact effects until FixedUpdate clears it.
    /// </summary>
    private bool _cooldownDamage;
    private float maxSpeed2;
    public Animator anim;
    [HideInInspector] public bool canFall;
    private float timeJump,timeShoot;
    private GameObject missile_prefab;
    private GameObject missile_clone;
    /// <summary>
    /// Set while a LaunchFlip coroutine is pending, so only one delayed turn is queued at a time.
    /// </summary>
    private bool justFliped;
    private bool _dead;
    /// <summary>
    /// Set by Stop; it pauses the jump, stun and shoot timers in FixedUpdate and keeps
    /// CooldownShoot from clearing immobile.
    /// </summary>
    private bool _waitIdle;
    public bool _stopTrogoglux;
    public GameObject[] _otherTrogoglux;
    public GameObject _flipObject;
    public bool _portal;

    private void Awake()
    {
        missile_prefab = Resources.Load("Prefabs/Foes/MissileTrog") as GameObject; //Assignation du missile
    }

    private void Start()
    {
        // A sens of 0 means no direction was set, so one is picked at random; Random.Range(0, 2)
        // returns 0 or 1.
        if(sens==0)
        {
            if (Random.Range(0, 2) == 1)
            {
                sens = -1;
                Flip(true);
            }
            else
            {
                sens = 1;
            }
        }
        else if(sens==-1)
        {
            // A preset sens of -1 still needs Flip(true) so the visuals match the direction.
            Flip(true);
        }
        missile_clone = new GameObject();
        _isJumping = false;
        _justJumped = false;
        character = Bibliotheque.bibliotheque["character"]; //Assignation de Jackie
        charaScript = character.GetComponent<CharacterControllerScript>();

        //Récupération de l'animator qui est sur le 'Trogoglux'
        anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();

        //Récupération du GameController
        gameController = Bibliotheque.bibliotheque["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
        immobile = false;
        catapulted = false;
        timeElapsed = 0.0f;
        justCatapulted = false;
        belowCeiling = false;
        fallen = false;
        // Base speed plus two.
        maxSpeed2 = maxSpeed + 2f;
        // Continuous detection keeps the fast-moving body from passing through thin colliders
        // between physics steps.
        GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        if (maxSpeed > 0)
            anim.SetBool("Depart", true); //Activation De l'animation de marche
        // Shooting starts enabled, and the first random jump comes after 3 to 7 seconds, since the
        // integer Range excludes 8.
        _shooting = true;
        nextTimeJump = Random.Range(3, 8);
    }

    private void Update()
    {
        // While the level is rotating, the body is held in place every frame.
        if (GameController.rotationNow)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        }
        else
        {
            //Mouvement de déplacement
            if (grounded && !justCatapulted && !fallen && !_justJumped)
            {
                if (!immobile)
                {
                    if (grounded)
                    {
                        // Landing is the only place _isJumping is cleared.
                        _isJumping = false;
                        GetComponent<Rigidbody2D>().velocity = new Vector2(sens * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
                    }

                    catapulted = false;
                }
                else
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(0f, GetComponent<Rigidbody2D>().velocity.y);
                }
            }
            else if (_isJumping)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(sens * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
            }
            else if (!catapulted && !justCatapulted)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(sens * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
            }
        }

        // below means the character is under the top edge of the renderer, for example center y 2
        // and height 1 gives a threshold of 2.5; belowCeiling additionally requires the character
        // to be under the bottom edge and crouched.
        if (character != null && !charaScript.getIsEnded())
        {
            //Check pour voir si le personnage est en dessous ou proche d'être en dessous de l'ennemi
            if (character.transform.position.y <
                this.transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/2)
            {
                below = true;
            }
            else
            {
                below = false;
            }

            //Check si le personnage est en dessous du serpent uniquement quand il est courbé (z invicible)
            if (character.transform.position.y <
                this.transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/2 && charaScript.getIsCeiled())
            {
                belowCeiling = true;
            }
            else
            {
                belowCeiling = false;
            }
        }

        //Check du sol pour savoir s'il peut sauter
        grounded = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x, groundCheck.position.y), 0.15f,whatIsGround);
        //Raycast sur le sol pour détecter s'il y a un vide devant lui
        hit = Physics2D.Raycast(
            new Vector2(this.transform.position.x + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.x/2.5f * sens,
                this.transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/2.5f),
            new Vector2(GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.x/8*sens, -GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/5),
            0.2f, whatIsGround);
        //Raycast sur le mur pour savoir s'il peut changer de direction
        hitWall1 = Physics2D.Raycast(
            new Vector2(this.transform.position.x,
                this.transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/4), new Vector2(sens,0), 0.35f,
            whatIsWall);
        hitWall2 = Physics2D.Raycast(
            new Vector2(this.transform.position.x,
                this.transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/4), new Vector2(sens,0), 0.35f,
            whatIsWall);

        Debug.DrawLine(new Vector2(this.transform.position.x,this.transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/2.25f),
            new Vector2((this.transform.position.x+1f)*sens, this.transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/2.25f), Color.red);
        Debug.DrawLine(new Vector2(this.transform.position.x,this.transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/3),
            new Vector2((this.transform.position.x+1f)*sens, this.transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/3), Color.red);

        // Longer forward rays near the top and bottom edges; CreateMissile also reads them to
        // choose a spawn point.
        checkJump1 = Physics2D.Raycast(new Vector2(this.transform.position.x, this.transform.position.y + GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/2.25f),
            new Vector2(sens,0),1f, whatIsWall);
        checkJump2 = Physics2D.Raycast(new Vector2(this.transform.position.x, this.transform.position.y - GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Renderer>().bounds.size.y/2.25f), 
            new Vector2(sens,0),1f, whatIsWall);

        //Vérifie si un mur est devant le serpent
        if (!checkJump1 && checkJump2 && !_justJumped && grounded && !immobile)
        {
            Jump(_jumpForce);
        }
        if (hitWall1 || hitWall2)
        {
            // Turning happens only when standing and free to move, so a wall touched mid-air or
            // while stunned does not reverse direction.
            if (grounded && !immobile && !catapulted && !fallen && !GameController.rotationNow)
            {
                Flip(false);
            }
        }
    }
    
    //Appliquer les mouvements des détecteurs
    private void FixedUpdate()
    {
        // In FixedUpdate, Time.deltaTime returns the fixed step, so this counts seconds.
        timeJump += Time.deltaTime;
        if (!_waitIdle && timeJump > nextTimeJump)
        {
            // The timer and next interval reset even when the jump conditions fail, so a blocked
            // jump is skipped rather than retried.
            timeJump = 0f;
            nextTimeJump = Random.Range(3, 8);
            if (grounded && !_cooldownDamage && !immobile && !_isJumping)
            {
                // Random jumps are 1.2 times stronger than hops, i.e. (60, 600) before the sens
                // factor.
                Jump(_jumpForce*1.2f);
            }
        }
        // The stun lasts 1.5 s of time outside level rotation; when it ends, walking resumes.
        if(!_waitIdle && _cooldownDamage && !_dead)
        {
            if(!GameController.rotationNow)
                _timeDamage += Time.fixedDeltaTime;
            if (_timeDamage > 1.5f)
            {
                _timeDamage = 0f;
                anim.SetBool("Stunned", false);
                anim.SetBool("Depart", true);
                _cooldownDamage = false;
                immobile = false;
            }
        }
        // Shot time accumulates only while grounded, unstunned and alive; after 3 s, _shooting
        // stays false until CooldownShoot restores it.
        if (!_waitIdle && _shooting)
        {
            if (grounded && !_cooldownDamage && !_dead)
            {
                timeShoot += Time.deltaTime;
            }
            if (timeShoot > 3)
            {
                timeShoot = 0f;
                _shooting = false;
                LaunchMissile();
            }
        }
        // Dividing the x offset by sens gives a positive value when the character is ahead in the
        // facing direction.
        if (character.GetComponent<CharacterControllerScript>().GetInvincible())
        {
            // When the character is invincible and ahead, the body turns away after 0.2 s.
            if ((character.transform.position.x - this.transform.position.x)/sens > 0 && !justFliped  && !immobile  )
            {
                justFliped = true;
                StartCoroutine(LaunchFlip(true));
            }
        }
        else
        {
            // While the character is not invincible, _timeDamage is held at 5, so a running stun
            // ends on the next tick that checks it, since 5 exceeds 1.5.
            _timeDamage = 5f;
            // When the character is vulnerable and behind, the body turns toward it after 1 s.
            if ((character.transform.position.x - this.transform.position.x)/sens < 0 && !justFliped  && !immobile)
            {
                justFliped = true;
                StartCoroutine(LaunchFlip(false));
            }
        }
        anim.SetBool("Ground", grounded);
    }

    //Met en place un timer pour faire pivoter le sérpent 
    private IEnumerator LaunchFlip(bool invicible)
    {
        if(invicible)
            yield return new WaitForSeconds(0.2f);
        else
            yield return new WaitForSeconds(1f);
        // sens is re-read from the x scale before the condition is checked again, for example a
        // scale of -1 gives -1, so the turn uses the current facing.
        justFliped = false;
        sens = (int) transform.localScale.x;
        if (invicible)
        {
            // The position test is repeated after the delay, so no turn happens if the character
            // has moved in the meantime.
            if ((character.transform.position.x - this.transform.position.x)/sens > 0)
            {
                Flip(false);
            }
        }
        else
        {
            if ((character.transform.position.x - this.transform.position.x)/sens < 0)
            {
                Flip(false);
            }
        }
    }
    
    //Met en place le lancé du missile en déterminant sa direction en fonction du joueur
    private void LaunchMissile()
    {
       // The body turns first when the character is on the side opposite its facing, so it shoots
       // while facing the target.
       if ((character.transform.position.x - this.transform.position.x) < 0 && sens == 1 || (character.transform.position.x - this.transform.position.x) > 0 && sens == -1)
        {
            Flip(false);
        }

        // The body stands still and stops the walk animation during the 0.5 s windup in
        // CreateMissile.
        immobile = true;
        anim.SetBool("Depart", false);
        StartCoroutine(CreateMissile());
    }
    
    private IEnumerator CreateMissile()
    {
        yield return new WaitForSeconds(0.5f);

        // A body killed during the windup fires nothing, and because CooldownShoot is not started,
        // _shooting stays false.
        if (!_dead)
        {
            Vector2 direction = new Vector2();

            //Calcul de la direction en fonction de la position du serpent par rapport au personnage
            Vector2 directionMissile = character.transform.position - GetComponentsInChildren<Transform>()[4].transform.position;
            // The offset is scaled so that its larger component has magnitude 1; for example (4,
            // -2) gives (1, -0.5) and (1, 3) gives (0.33, 1). When both components have the same
            // magnitude, including both zero, neither branch runs and direction stays zero.
            if (Mathf.Abs(directionMissile.x) > Mathf.Abs(directionMissile.y))
            {
                direction.x = directionMissile.x / Mathf.Abs(directionMissile.x);
                direction.y = directionMissile.y / Mathf.Abs(directionMissile.x);
            }
            else if (Mathf.Abs(directionMissile.x) < Mathf.Abs(directionMissile.y))
            {
                direction.x = directionMissile.x / Mathf.Abs(directionMissile.y);
                direction.y = directionMissile.y / Mathf.Abs(directionMissile.y);
            }
            
            //Assignation du missile originel
            if (!checkJump1)
            {
                missile_clone = Instantiate(missile_prefab,
                    new Vector3(GetComponentsInChildren<Transform>()[4].transform.position.x,
                        GetComponentsInChildren<Transform>()[4].transform.position.y, -1), new Quaternion());
               // Missiles are parented under the shared projectiles object, which TakeDamage
               // empties when the last enemy of this kind dies.
               missile_clone.transform.parent = Bibliotheque.bibliotheque["projectiles"].transform;
                // The velocity passed is the normalized direction times speedMissile.
                StartCoroutine(missile_clone.GetComponent<BouncingShots>().LaunchDirection(direction * speedMissile));
            }
            else if(!checkJump2)
            {
                missile_clone = Instantiate(missile_prefab,
                    new Vector3(GetComponentsInChildren<Transform>()[5].transform.position.x,
                        GetComponentsInChildren<Transform>()[5].transform.position.y, -1), new Quaternion());
                missile_clone.transform.parent = Bibliotheque.bibliotheque["projectiles"].transform;
                StartCoroutine(missile_clone.GetComponent<BouncingShots>().LaunchDirection(direction * speedMissile));

            }

            StartCoroutine(CooldownShoot());
        }
    }

    //Timer pour se relever et se mettre dans le bon sens
    private IEnumerator CooldownShoot()
    {
        yield return new WaitForSeconds(.5f);
        // A body stunned during the shot stays immobile, and the stun timer frees it; otherwise a
        // coin toss may reverse its direction.
        if (!_cooldownDamage)
        {
            if(Random.Range(0, 2) == 0)Flip(false);
            if(!_waitIdle)
                immobile = false;
            anim.SetBool("Depart", true);
        }

        // Re-enables the 3 s shot timer in FixedUpdate.
        _shooting = true;
    }
    
    //Remet le serpent à la verticale s'il tombe accidentellement à plat
    private IEnumerator PutBackStraight()
    {
        yield return new WaitForSeconds(0.02f);

        // A negative z angle turns the body clockwise by 45 degrees after a 0.02 s wait.
        transform.Rotate(new Vector3(0,0,-45));
    }

    //Fait sauter le serpent avec la force donnée dans sa direction
    private void Jump(Vector2 jumpforce)
    {
        _isJumping = true;
        // _justJumped blocks the walking branch in Update and another hop for 0.1 s, so the ground
        // check cannot cancel the jump on the frame it starts.
        _justJumped = true;
        // AddForce uses the default Force mode, so the result depends on the body's mass.
        GetComponent<Rigidbody2D>().AddForce(new Vector2(jumpforce.x*sens, jumpforce.y));
        StartCoroutine(CooldownJump());
    }

    //Timer avant de pouvoir le faire jumper à nouveau
    private IEnumerator CooldownJump()
    {
        yield return new WaitForSeconds(0.1f);
        _justJumped = false;
    }

    //Fonction pour désactiver les collisions plateformes du serpent quand il est en dessous
    private void OnTriggerStay2D(Collider2D other)
    {
        // Layer 28 triggers sit on platforms whose solid collider is on the parent; every collider
        // on this object is toggled against it.
        if (other.gameObject.layer == 28) //Layer des plateformes
        {
            // A platform under groundCheck is kept solid so the body can stand on it, while one
            // above is ignored so the body passes up through it.
            if (other.transform.position.y < groundCheck.position.y) //Check si la plateforme est en dessous de lui
            {
               foreach (Collider2D coll in GetComponents<Collider2D>()) //Réactivation de toutes les collisions de plateformes que le serpent a.
               {
                   Physics2D.IgnoreCollision(coll,other.transform.parent.GetComponent<Collider2D>(),false); 
               }
            }
            else
            {
                foreach (Collider2D coll in GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(coll, other.transform.parent.GetComponent<Collider2D>());
                }
            }
        }
    }

    //Fonction permettant de prendre des dégâts et de mourir en dessous de 0 points de vies
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Same platform handling as OnTriggerStay2D, applied on first contact so collisions are
        // set before the next physics step.
        if (other.gameObject.layer == 28) //Layer Plateformes
        {
            if (other.transform.position.y < groundCheck.position.y)
            {
                foreach (Collider2D coll in GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(coll,other.transform.parent.GetComponent<Collider2D>(),false);
                }
            }
            else
            {
                foreach (Collider2D coll in GetComponents<Collider2D>())
                {
                    Physics2D.IgnoreCollision(coll, other.transform.parent.GetComponent<Collider2D>());
                }
            }
        }
        if (other.tag == "Player")
        {
            // An invincible character touching a body that is not stunned deals damage only if it
            // also looks invincible; during a stun, touching does nothing either way.
            if (!other.gameObject.GetComponent<CharacterControllerScript>().GetInvincible() && !_cooldownDamage)
            {
                gameControllerScript.setCharaIsDead(true);
                SoundScript.instance.PlaySound("end_failure", -1, 0);
            } else if (!_cooldownDamage && other.gameObject.GetComponent<CharacterControllerScript>().GetLooksInvincible())
            {
                TakeDamage();
            }
        }
    }

    public void TakeDamage()
    {
        // The stun starts here; FixedUpdate clears it after 1.5 s.
        anim.SetBool("Stunned",true);
        _cooldownDamage = true;
        _timeDamage = 0;
        immobile = true;
        GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
        lifepoints--;
        anim.SetInteger("Lifepoints", lifepoints);
        // On death, the shared counter is decreased, projectiles are cleared when it hits zero,
        // and an attached LaunchCutscene is started.
        if (lifepoints == 0)
        {
            GameObject.Find("TrogogluxController").GetComponent<TrogogluxController>().DecreaseNumber();
            if (GameObject.Find("TrogogluxController").GetComponent<TrogogluxController>()._nbTrogoglux == 0)
            {
                foreach (Transform child in Bibliotheque.bibliotheque["projectiles"].transform)
                {
                    Destroy(child.gameObject);

                }
            }
            if (GetComponent<LaunchCutscene>() != null)
                GetComponent<LaunchCutscene>().LaunchCS();
            
            _dead = true;
            // Zero gravity plus Stop(true) freezes the body and all its timers during the
            // one-second delay in KillTrog.
            GetComponent<Rigidbody2D>().gravityScale = 0f;
            Stop(true);
            StartCoroutine(KillTrog()); 
        }
    }

    public IEnumerator KillTrog()
    {
       
        yield return new WaitForSeconds(1f);
        // The script is always removed; with _portal set, the GameObject stays.
        Destroy(this);
        if(!_portal)
            Destroy(this.gameObject);
    }

    //Comme son nom l'indique... Stop le serpent ^^
    public void Stop(bool value)
    {
        // Setting _waitIdle together with immobile keeps CooldownShoot and the timers from making
        // the body move again until Stop(false).
        immobile = value;
        _waitIdle = value;
        anim.SetBool("Depart", !value); //Passage d'animation ou non à l'arrêt ou non de l'entité.
    }

    public bool getImmobile()
    {
        return this.immobile;
    }

    public void setImmobile(bool value)
    {
        // timeElapsed is reset along with the flag.
        this.immobile = value;
        this.timeElapsed = 0.0f;
    }

    public void SetMoveCS(bool value)
    {
        moveCS = value;
    }

    /// <summary>
    /// fallen blocks the walking branch in Update and turning at walls.
    /// </summary>
    public void SetFallen(bool value)
    {
        fallen = value;
    }

    public bool GetFallen()
    {
        return fallen;
    }

    /// <summary>
    /// True while stunned, so callers can tell that the body ignores contact.
    /// </summary>
    public bool GetCooldownDamage()
    {
        return this._cooldownDamage;
    }
}
