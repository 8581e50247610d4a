/*
 * Drives a side-scrolling character that runs on its own once it has a direction. FixedUpdate
 * probes for ground, walls and breakable surfaces with overlap circles and raycasts, sets
 * rigidbody velocity from speedDirection times maxSpeed, turns the character at walls and handles
 * landings. Update reads the arrow keys, the InputManager change key and Space to turn, start
 * running or fly, and starts the exit or death sequence once isEnded is set. Flip reverses facing,
 * scale and speedDirection together, and the static flags depart, catapulted, justCatapulted and
 * isFlip are shared by every instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CharacterSecondScript : MonoBehaviour {

	/// <summary>
	/// Horizontal speed multiplied by speedDirection; once depart is true FixedUpdate overwrites it
	/// with speedGround every physics step, so change speedGround instead.
	/// </summary>
	public float maxSpeed = 10f;
	public float speedGround = 5.3f;
	bool facingRight = true;
    bool isGone = false;
    /// <summary>
    /// Running direction, -1 or 1, and 0 until a direction is set; the first nonzero value seen in
    /// FixedUpdate sets depart and starts the run.
    /// </summary>
    public int speedDirection;

    public float _jumpForce = 550f;
    public float wallJumpForce;
    private float bonusJump = 60f;

    public bool controlOK = false;
    public bool firstEnded = false;
    /// <summary>
    /// Static, so every instance shares it; Start resets it to false.
    /// </summary>
    public static bool depart = false;

    public Animator anim;
    public Animator animBouche;
    public GameObject Bouche;
    public GameObject Yeux;

    bool grounded = false;
    Transform groundCheck;
    public float groundRadius;
    public LayerMask whatIsGround;
    public LayerMask whatIsSolDur;
    public LayerMask whatIsBreakable;
    public LayerMask whatIsMovings;

    bool walled = false;
    bool wallJump = false;

    public LayerMask whatIsWall;
    public float xRay;
    public float yRay;
    public float lengthRay;

    RaycastHit2D hit;
    RaycastHit2D hit2;
    RaycastHit2D hitBreakable;
    RaycastHit2D hitBreakable2;


    private SoundScript soundScript;

    private GameObject gameController;
    private GameController gameControllerScript;

    bool _deDos = false;

    bool etatSaut = false;//true = Monter, false = Chuter

    /// <summary>
    /// While either flag is set, the grounded velocity branch, wall turning and wall-jump entry in
    /// FixedUpdate are skipped.
    /// </summary>
    public static bool catapulted = false;
    public static bool justCatapulted = false;
    public static bool isFlip = false;
    public GameObject traversable;
    /// <summary>
    /// Set from outside through setIsEnded; while true, the FixedUpdate probes and Update input
    /// stop and Update runs the ending once.
    /// </summary>
    bool isEnded = false;
    public float waitEnd;
    /// <summary>
    /// Set on each airborne step of a Player-tagged object and consumed on the next grounded step
    /// to run the landing squash.
    /// </summary>
    bool jump = false;
    bool justWallJumped = false;
    bool onBreakable = false;
    bool onBreakableAir = false;
    bool isTraversing = false;
    bool decalCollide = false;
    bool flat = false;
    /// <summary>
    /// Set through SetCrushed; if true on a grounded step, the character is declared dead.
    /// </summary>
    bool crushDetected = false;
    float waitFlat = 0f;
    float timeShock = 0f;
    public float waitRotateBackdash = 0f;
    public bool flipOK;

    GameObject[] fantome = new GameObject[5];

    float speedScenar = 0f;
    Vector3 posTemp;

    public bool IsDialog;
    bool touchingMoving = false;
    bool FlipWall1;

    //BACK DASH
    bool rotationBackDash = false;
    public bool doubleControl = false;

    bool immobile = false;

    int i;
    int j;
    /// <summary>
    /// Vertical velocity imposed while airborne and running: lowered 0.5 per physics step down to
    /// -8, reset to 0 on landing and seeded with the current vertical speed while Space is held.
    /// </summary>
    float acceleration;
    bool fly;
    public bool _throughGrid;
    public GameObject fxFly;
    GameObject body1;
    GameObject body2;
    /// <summary>
    /// Opacity carried across FadeBulle calls, starting at 1 and lowered 0.04 per step.
    /// </summary>
    float _alpha = 1f;

    // Use this for initialization
    void Start()
    {
        // The sound and game controller references come from the shared Bibliotheque lookup, so
        // those entries must exist before Start runs.
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
        gameController = Bibliotheque.bibliotheque["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();

        if (IsDialog)
        {
            // animBouche is fetched only in dialog mode, and every other use of it is also gated
            // by IsDialog.
            animBouche = Bouche.GetComponent<Animator>();
        }
        // GetComponentsInChildren lists this object first and then its children in hierarchy
        // order, so the Animator comes from the last Transform; reordering children changes which
        // object is animated.
        anim = GetComponentsInChildren <Transform> () [GetComponentsInChildren<Transform>().Length-1].GetComponent<Animator>();


        depart = false;
        isEnded = false;
        jump = false;
        isTraversing = false;

        anim.SetBool("Depart", depart);
        if (IsDialog)
        {
            animBouche.SetBool("IsDialog", IsDialog);
        }

        flat = false;

        catapulted = false;
        justCatapulted = false;
        flipOK = true;
        justWallJumped = false;
        touchingMoving = false;
        firstEnded = false;

        immobile = false;

        // Takes the second direct child by index, so the hierarchy must keep it in that slot.
        groundCheck = transform.GetChild(1);//GroudCheck

        posTemp = new Vector3();

        // Continuous detection keeps a fast-moving character from passing through thin colliders
        // between physics steps.
        GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        if (IsDialog)
        {
            // Integer Random.Range excludes the maximum, so Choice is 1 or 2.
            animBouche.SetInteger("Choice", Random.Range(1, 3));
        }


        timeShock = 0f;

        // body1 and body2 are the third-last and second-last Transforms, read while every child is
        // still active; body2 stays hidden until the ending swaps the two, and body1's collider
        // size scales all the probe offsets below.
        body1 = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 3].gameObject;
        body2 = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 2].gameObject;
        body2.SetActive(false);
    }

    void FixedUpdate()
    {
        // Puts the mouth back in front at z -2 when standing on open ground; HideBouche moves it
        // to z 5.
        if (IsDialog && grounded && !walled && !flat)
        {
            animBouche.transform.localPosition = new Vector3(0, 0, -2);
        }
        if (depart) {
            maxSpeed = speedGround;
        }

        if (!GameController.rotationNow)//Si le Jeu n'est pas en pause
        {
            // Flying holds a constant climb of 4; the grounded branch below may still rewrite x
            // but keeps this y, and the airborne branch is skipped while flying.
            if (fly)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(speedDirection * maxSpeed, 4f);
            }

            // On the ground or in a wall jump, only horizontal speed is imposed and gravity keeps
            // y.
            if (isGone && (grounded || wallJump) && !catapulted && !justCatapulted)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(speedDirection * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
            }
            else if (!fly && !isEnded && depart && isGone)
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(speedDirection * maxSpeed, acceleration);
                if (acceleration > -8f)
                {
                    acceleration -= 0.5f;
                }
            }
        }
        
        if (!isEnded && !GameController.rotationNow)
        {
            // While traversing, only whatIsSolDur layers count as ground, so other platforms can
            // be passed through.
            if (isTraversing)
            {
                // Two circles at the ground check, 0.025 ahead and 0.085 behind along the running
                // direction.
                if (Physics2D.OverlapCircle(new Vector2(groundCheck.position.x + 0.025f * speedDirection, groundCheck.position.y), groundRadius, whatIsSolDur) || Physics2D.OverlapCircle(new Vector2(groundCheck.position.x - 0.085f * speedDirection, groundCheck.position.y), groundRadius, whatIsSolDur))
                {
                    grounded = true;
                }
                else
                {
                    grounded = false;
                }
            }
            else
            {
                // Three circles on whatIsGround, 0.025 ahead and 0.135 and 0.085 behind; none
                // count while the animator's WallJump flag is set.
                if ((Physics2D.OverlapCircle(new Vector2(groundCheck.position.x + 0.025f * speedDirection, groundCheck.position.y), groundRadius, whatIsGround) || Physics2D.OverlapCircle(new Vector2(groundCheck.position.x - 0.135f * speedDirection, groundCheck.position.y), groundRadius, whatIsGround) || Physics2D.OverlapCircle(new Vector2(groundCheck.position.x - 0.085f * speedDirection, groundCheck.position.y), groundRadius, whatIsGround)) && !anim.GetBool("WallJump"))
                {
                    grounded = true;
                }
                else
                {
                    // Fallback for moving platforms: a 0.2-long downward ray from a quarter of
                    // body1's height below the centre.
                    if (Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y - body1.GetComponent<Collider2D>().bounds.size.y / 4.0f), new Vector2(0, -1 * lengthRay), 0.2f, whatIsMovings))
                    {
                        grounded = true;
                    }
                    else
                    {
                        grounded = false;
                    }

                }
            }

            onBreakable = Physics2D.OverlapCircle(transform.position, 0.25f, whatIsBreakable);//Si les pieds sont sur un sol cassable

            // Two crossing rays from just ahead of the body, one sloping down from above the
            // centre and one sloping up from below, detect breakable blocks in front.
            hitBreakable = Physics2D.Raycast(new Vector2(transform.position.x + body1.GetComponent<Collider2D>().bounds.size.x / 2.5f * speedDirection, transform.position.y + body1.GetComponent<Collider2D>().bounds.size.y / 4.0f), new Vector2(speedDirection / 2f * lengthRay, -1 * lengthRay), lengthRay, whatIsBreakable);
            hitBreakable2 = Physics2D.Raycast(new Vector2(transform.position.x + body1.GetComponent<Collider2D>().bounds.size.x / 2.5f * speedDirection, transform.position.y - body1.GetComponent<Collider2D>().bounds.size.y / 2.5f), new Vector2(speedDirection / 2f * lengthRay, 1 * lengthRay), lengthRay, whatIsBreakable);
            onBreakableAir = hitBreakable || hitBreakable2;

            // Rising faster than 0.5 while traversing never counts as ground, so going up through
            // a platform does not register a landing.
            if (GetComponent<Rigidbody2D>().velocity.y > 0.5f && isTraversing)
            {
                grounded = false;
            }
            if (grounded)
            {
                // On the ground the wall rays start two thirds of a body width ahead and reach
                // lengthRay; in the air, below, they start a full width ahead and reach only 0.1.
                hit = Physics2D.Raycast(new Vector2(transform.position.x + body1.GetComponent<Collider2D>().bounds.size.x / 1.5f * speedDirection, transform.position.y + body1.GetComponent<Collider2D>().bounds.size.y / 2.5f), new Vector2(speedDirection, -1 * lengthRay), lengthRay, whatIsWall);
                hit2 = Physics2D.Raycast(new Vector2(transform.position.x + body1.GetComponent<Collider2D>().bounds.size.x / 1.5f * speedDirection, transform.position.y - body1.GetComponent<Collider2D>().bounds.size.y / 2.5f), new Vector2(speedDirection, 1 * lengthRay), lengthRay, whatIsWall);
                
            }
            else
            {
                hit = Physics2D.Raycast(new Vector2(transform.position.x + body1.GetComponent<Collider2D>().bounds.size.x * speedDirection, transform.position.y + body1.GetComponent<Collider2D>().bounds.size.y / 4.0f), new Vector2(speedDirection / 2f * lengthRay, -1 * lengthRay), 0.1f, whatIsWall);
                hit2 = Physics2D.Raycast(new Vector2(transform.position.x + body1.GetComponent<Collider2D>().bounds.size.x * speedDirection, transform.position.y - body1.GetComponent<Collider2D>().bounds.size.y / 2.5f), new Vector2(speedDirection / 2f * lengthRay, 1 * lengthRay), 0.1f, whatIsWall);
            }
            walled = hit || hit2;

            // Draws the breakable probes in the Scene view, using the same origins and directions
            // as the hitBreakable rays.
            Debug.DrawRay(new Vector2(transform.position.x + body1.GetComponent<Collider2D>().bounds.size.x / 2.5f * speedDirection, transform.position.y + body1.GetComponent<Collider2D>().bounds.size.y / 4.0f), new Vector2(speedDirection / 2f * lengthRay, -1 * lengthRay));
            Debug.DrawRay(new Vector2(transform.position.x + body1.GetComponent<Collider2D>().bounds.size.x / 2.5f * speedDirection, transform.position.y - body1.GetComponent<Collider2D>().bounds.size.y / 2.5f), new Vector2(speedDirection / 2f * lengthRay, 1 * lengthRay));

            if (speedDirection != 0 && !depart)
            {
                depart = true;
                anim.SetBool("Depart", depart);
                if (IsDialog)
                {
                    animBouche.SetFloat("Speed", maxSpeed);
                }
                if (IsDialog)
                {
                    animBouche.SetInteger("Choice", Random.Range(1, 3));
                }
                StartRun();
            }

            if (walled)
            {
                // A wall hit while standing and not rising turns the character round; isFlip and
                // FlipWall1 stay true for 0.2 s through CoolDownFlip, so the landing step does not
                // flip a second time.
                if (grounded && GetComponent<Rigidbody2D>().velocity.y < 0.2f && flipOK && !catapulted && !justCatapulted)
                {
                    isFlip = true;
                    FlipWall1 = true;
                    StartCoroutine(CoolDownFlip());
                    Flip();
                }
                else if (!catapulted && !justCatapulted)
                {
                    if (IsDialog)
                    {
                        StartCoroutine(HideBouche(0));
                    }
                    wallJump = true;
                }
            }

            if (wallJump && !walled)
            {
                if (IsDialog)
                {
                    StartCoroutine(HideBouche(0));
                }
                // Once clear of the wall, a wall jump keeps a horizontal speed of 5 in the running
                // direction when justWallJumped is set.
                if (!justCatapulted && !catapulted && justWallJumped)
                {
                    GetComponent<Rigidbody2D>().velocity = new Vector2(5 * speedDirection, GetComponent<Rigidbody2D>().velocity.y);
                }
            }
            if (grounded)
            {
                // Resetting here makes the next fall start from zero vertical speed.
                acceleration = 0;
                // Checked on every grounded step while the flag stays set.
                if (crushDetected)
                {
                    gameControllerScript.setCharaIsDead(true);
                    soundScript.PlaySound("end_failure", -1f, 0);
                }

                // jump is set on each airborne step, so this runs once on the first grounded step
                // after any air time.
                if (jump)
                {
                    if (depart)
                    {
						if(isGone && !immobile)
						{
							StartRun();
						}
                        // Squash time is 0.15 s when landing with a horizontal speed above 0.1
                        // either way and 0.05 s otherwise; flat blocks the mouth reset in the
                        // meantime.
                        if (GetComponent<Rigidbody2D>().velocity.x > 0.1 || GetComponent<Rigidbody2D>().velocity.x < -0.1)
                        {
                            waitFlat = 0.15f;
                        }
                        else {
                            waitFlat = 0.05f;
                        }
                    }
                    else {
                        waitFlat = 0.05f;
                    }

                    jump = false;

                    StartCoroutine(Flatten(waitFlat));
                }
            }

            // Landing from a wall jump: a wall still ahead turns the character unless FlipWall1
            // shows that the standing-wall branch already flipped within the cooldown; running
            // then resumes unless immobile.
            if (grounded && wallJump)
            {
                if (walled && flipOK)
                {
                    if (GetComponent<Rigidbody2D>().velocity.y < 0.5f && !catapulted)
                    {
                        isFlip = true;
                        StartCoroutine(CoolDownFlip());
                        if (!FlipWall1)
                        {
                            Flip();
                        }
                    }
                }

                wallJump = false;

				if(!immobile)
				{
					StartRun();
				}
            }

            // Only Player-tagged objects arm the landing step.
            if (!grounded && tag == "Player")
            {
                jump = true;
            }
        }
    }

    void Update(){

        if (anim != null)
        {
            // Casting to int truncates toward zero: 0.9 gives 0 and -3.7 gives -3, so EtatSaut is
            // 0 for small vertical speeds.
            anim.SetInteger("EtatSaut", (int)GetComponent<Rigidbody2D>().velocity.y);
            anim.SetBool("Fly", fly);
        }
        if (IsDialog)
        {
            animBouche.SetInteger("EtatSaut", (int)GetComponent<Rigidbody2D>().velocity.y);
        }
        

        if (!isEnded && !GameController.rotationNow)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // && binds before ||, so the key is accepted when facing right, or when facing
                // left while stopped.
                if (!facingRight && !isGone || facingRight)
                {
                    if (controlOK)
                    {

                        soundScript.PlaySound("changeArrow", -1, 0);
                        // From a stop, face left if not already facing that way and start running;
                        // while running and facing right, Flip turns round.
                        if (!isGone)
                        {
                            if (transform.localScale.x == 1.0f)
                            {
                                Flip();
                            }
                            immobile = false;
                            StartRun();
                        }
                        else {
                            Flip();
                        }

                        // Forced to -1 afterwards because Flip also negates speedDirection, and a
                        // stopped character may not have a direction yet.
                        speedDirection = -1;
                    }
                }
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                // Mirror of the left arrow, except that while running the turn happens only after
                // departure.
                if (facingRight && !isGone || !facingRight)
                {
                    if (controlOK)
                    {
                        soundScript.PlaySound("changeArrow", -1, 0);
                        if (!isGone)
                        {
                            if (transform.localScale.x == -1.0f)
                            {
                                Flip();
                            }
                            immobile = false;
                            StartRun();
                        }
                        else
                        {

                            if (depart)
                            {
                                Flip();
                            }
                        }

                        speedDirection = 1;

                    }
                }
            }

            if (InputManager.instance.changeKey)
            {
                if (controlOK)
                {
                    // Toggle key: the direction is first aligned with the current facing, a scale
                    // x of 1 or -1.
                    speedDirection = (int)transform.localScale.x;
                    playSound("changeArrow");
                    // After departure, a stopped character starts in its facing and a running one
                    // reverses; before departure it is turned to face right.
                    if (depart)
                    {
                        if (!isGone)
                        {
                            immobile = false;
                            StartRun();
                        }
                        else
                        {
                            Flip();
                        }
                    }
                    else if (!depart)
                    {
                        if (transform.localScale.x == -1.0f)
                        {
                            Flip();
                        }
                    }
                }
            }

            if (controlOK && Input.GetKeyDown(KeyCode.Space))
            {
                fxFly.GetComponent<ParticleSystem>().Play();
            }

            // Holding Space flies; acceleration takes the current vertical speed so that falling
            // resumes from it after release.
            if (controlOK && Input.GetKey(KeyCode.Space))
            {
                fxFly.transform.localScale = transform.localScale;
                fly = true;

                acceleration = GetComponent<Rigidbody2D>().velocity.y;
                
            }
            // Releasing Space stops flying even without control.
            if (Input.GetKeyUp(KeyCode.Space))
            {
                fxFly.GetComponent<ParticleSystem>().Stop();
                fly = false;
            }
        }
        else if (isEnded && !firstEnded)
        {
            // The ending runs once, guarded by firstEnded: stop, hide the first child's sprite,
            // swap body1 for body2, stop flying and start CharaDisappear.
            StopRun();
            GetComponentsInChildren<Transform>()[1].GetComponent<SpriteRenderer>().enabled = false;
            body1.SetActive(false);
            body2.SetActive(true);

            fxFly.GetComponent<ParticleSystem>().Stop();
            fly = false;

            StartCoroutine(CharaDisappear());
            stopSound("running");

            firstEnded = true;
        }
    }
    /// <summary>
    /// Fades the first child of the dialog canvas (index 0 is the canvas itself) and that child's
    /// first Text by 0.04 alpha per step, starting a fresh copy of itself after each short wait
    /// until the image alpha is no longer positive; from 1 this takes about 25 steps.
    /// </summary>
    public IEnumerator FadeBulle()
    {
        GameObject bulle = GameObject.Find("CanvasDialoguevridniX").GetComponentsInChildren<Transform>()[1].gameObject;

        if (bulle.GetComponent<Image>().color.a > 0)
        {
            _alpha -= 0.04f;
            bulle.GetComponent<Image>().color = new Color(bulle.GetComponent<Image>().color.r, bulle.GetComponent<Image>().color.g, bulle.GetComponent<Image>().color.b, _alpha);
            bulle.GetComponentsInChildren<Transform>()[1].GetComponent<Text>().color = new Color(bulle.GetComponentsInChildren<Transform>()[1].GetComponent<Text>().color.r, bulle.GetComponentsInChildren<Transform>()[1].GetComponent<Text>().color.g, bulle.GetComponentsInChildren<Transform>()[1].GetComponent<Text>().color.b, _alpha);
            yield return new WaitForSeconds(0.001f);
            StartCoroutine(FadeBulle());
        }
    }
	/// <summary>
	/// Only updates the animator to the airborne state with the current vertical speed.
	/// </summary>
	public void Jump (float jumpForce) {
		anim.SetBool ("Ground", false);
		anim.SetInteger ("EtatSaut", (int)GetComponent<Rigidbody2D> ().velocity.y);
	}

    /// <summary>
    /// Clears isFlip and FlipWall1 0.2 s after a wall turn.
    /// </summary>
    IEnumerator CoolDownFlip()
    {
        yield return new WaitForSeconds(0.2f);
        isFlip = false;
        FlipWall1 = false;
    }

    /// <summary>
    /// Moves the mouth to local z 5 after the given delay; FixedUpdate brings it back to z -2 on
    /// open ground.
    /// </summary>
    IEnumerator HideBouche(float waitvalue)
    {
        yield return new WaitForSeconds(waitvalue);

        animBouche.transform.localPosition = new Vector3(0, 0, 5);
    }

    /// <summary>
    /// Clears the animator's WallJump flag after 0.1 s, which lets the three-circle ground test
    /// count again.
    /// </summary>
    IEnumerator WallJumpFalse()
    {
        yield return new WaitForSeconds(0.1f);

        anim.SetBool("WallJump", false);
    }
    void WaitForMilliSeconds(float ms)
    {
        float startTime, endTime;

        ms /= 1000;

        startTime = Time.time;
        endTime = startTime;

        for (int i = 0; i < 10; i++)
        {
            endTime = Time.time;
            Debug.Log(endTime);
        }
    }

    /// <summary>
    /// Destroys the given object after 0.5 s.
    /// </summary>
    IEnumerator DestroyFantomes(GameObject fantome)
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(fantome);
    }

    /// <summary>
    /// A dead character plays the Mort animation, waits 1 s and stays in place; otherwise it is
    /// drawn into the Zone_Exit object over 50 steps of waitEnd seconds each and then removed.
    /// </summary>
    IEnumerator CharaDisappear()
    {
        if (gameControllerScript.getCharaIsDead())
        {
            anim.SetBool("Mort", true);
            yield return new WaitForSeconds(1);
        }
        else
        {
            gameControllerScript.setExitIsTouched(false);
            // Each step moves 5% of the remaining distance toward Zone_Exit, spins by 2*i degrees
            // (2450 in total) and shrinks by 1% (to about 0.61 of its size); gravity and velocity
            // are zeroed each step so physics cannot pull it away.
            for (int i = 0; i < 50; i++)
            {
                transform.position = Vector3.Lerp(transform.position, new Vector3(GameObject.FindGameObjectWithTag("Zone_Exit").transform.position.x, GameObject.FindGameObjectWithTag("Zone_Exit").transform.position.y, transform.position.z), 0.05f);
                GetComponent<Rigidbody2D>().gravityScale = 0;
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                transform.Rotate(Vector3.forward * i * 2);
                transform.localScale = new Vector3(transform.localScale.x * 0.99f, transform.localScale.y * 0.99f, 1);
                yield return new WaitForSeconds(waitEnd);
            }
            // Parks far off-screen, clears isEnded, removes the hideBouche switch and re-enables
            // the camera's audio listener before destroying itself.
            transform.position = new Vector3(-999, 999);
            
            isEnded = false;
            SwitchController.RemoveSwitch("hideBouche");

            if (Camera.main.GetComponent<AudioListener>() != null)
            {
                Camera.main.GetComponent<AudioListener>().enabled = true;
            }

            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Overlapping calls are not cancelled, so an earlier one can clear flat before a later one's
    /// delay ends.
    /// </summary>
    IEnumerator Flatten(float value)
    {
        flat = true;
        yield return new WaitForSeconds(value);
        flat = false;
    }

    /// <summary>
    /// Reverses speedDirection, facingRight and scale x together; they stay consistent only if they
    /// were consistent before.
    /// </summary>
    public void Flip()
    {
        speedDirection = speedDirection * -1;

        facingRight = !facingRight;

        Vector3 theScale = transform.localScale;

        theScale.x *= -1;

        transform.localScale = theScale;
    }
    /// <summary>
    /// Mirrors another transform without touching direction or facing.
    /// </summary>
    public void FlipImage(Transform t)
    {
        Vector3 theScale = t.localScale;

        theScale.x *= -1;

        t.localScale = theScale;
    }

    /// <summary>
    /// Horizontal speed is zeroed only before the ending, and clearing isGone stops FixedUpdate's
    /// running branches from driving the body.
    /// </summary>
    public void StopRun()
    {
        if (anim != null)
        {
            anim.SetFloat("Speed", 0);
        }
        if (!isEnded)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, GetComponent<Rigidbody2D>().velocity.y);
        }
        isGone = false;
    }

    /// <summary>
    /// With move, faces sens, sets the direction and stores speed in speedGround, which maxSpeed
    /// picks up on the next physics step after departure; without move, sens -1 flips regardless of
    /// facing. Either way the run starts. Example: sens -1 with scale x 1 flips to face left.
    /// </summary>
    public void MoveCharacter(int sens = 1, float speed = 50, bool move = false)
    {
        if (move)
        {
            immobile = false;
            if ((sens == -1 && transform.localScale.x == 1) || (sens == 1 && transform.localScale.x == -1))
            {
                Flip();
            }
            speedDirection = sens;

            speedGround = speed;
        }
        else {
            if (sens == -1)
            {
                Flip();
            }
        }
        
        StartRun();
    }

    public void StartRun()
    {
        isGone = true;
        anim.SetFloat("Speed", 1);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag.Equals("Object"))
        {
            // While inside an Object-tagged trigger, a position unchanged within 0.001 since the
            // previous callback means the character is stuck, so it turns round.
            if (CheckPosition(transform.position, posTemp))
            {
                Flip();

            }
            posTemp = transform.position;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Naqq") && fly)
        {
            // The coroutine runs on this component, so it stops if the character is destroyed.
            StartCoroutine(other.GetComponent<NaqqScript>().DestroyNaqq());
        }
        // Obstacles turn the character only while grounded.
        if (other.tag.Equals("Obstacles") && grounded)
        {
            Flip();
        }

        if (other.tag.Equals("Walls"))
        {
            touchingMoving = true;
        }
        if (other.gameObject.tag.Equals("Grille") && other.isTrigger)
        {
            _throughGrid = true;
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {

        if (other.tag.Equals("Walls"))
        {
            touchingMoving = false;
        }
        if (other.gameObject.tag.Equals("Grille") && other.isTrigger)
        {
            _throughGrid = false;
        }
    }

    /// <summary>
    /// Compares x and y within 0.001 with strict bounds and ignores z.
    /// </summary>
    bool CheckPosition(Vector3 object1, Vector3 object2)
    {
        if ((object1.x > object2.x - 0.001f && object1.x < object2.x + 0.001f) && (object1.y > object2.y - 0.001f && object1.y < object2.y + 0.001f))
        {
            return true;
        }
        return false;
    }

    public void playSound(string value)
    {
        soundScript.PlaySound(value, -1, 0f);
    }
    public void stopSound(string value)
    {
        soundScript.StopSound(value, 0f);
    }

    public bool getIsGone()
    {
        return isGone;
    }

    public void setIsGone(bool value)
    {
        // Clearing isGone also ends flying and stops its particles.
        if (value == false)
        {
            fly = false;
            fxFly.GetComponent<ParticleSystem>().Stop();
        }

        isGone = value;
    }

    public bool getControlOK()
    {
        return controlOK;
    }
    public void setControlOK(bool value)
    {
        controlOK = value;
    }

    public bool getIsEnded()
    {
        return isEnded;
    }

    public void setIsEnded(bool value)
    {
        isEnded = value;
    }

    public bool getIsGrounded()
    {
        return grounded;
    }

    public int getSpeedDirection()
    {
        return speedDirection;
    }

    public void setSpeedDirection(int value)
    {
        speedDirection = value;
    }

    public bool getIsTraversing()
    {
        return isTraversing;
    }

    public void setIsTraversing(bool value)
    {
        isTraversing = value;
    }

    public void setDepart(bool value)
    {
        depart = value;
    }

    public bool getRotationBackDash()
    {
        return rotationBackDash;
    }
    public Transform GetGroundCheck()
    {
        return groundCheck;
    }

    public void setBouche(int value)
    {
        // Uses the animator on the first child in hierarchy order rather than animBouche, and is
        // not gated by IsDialog.
        if (gameObject != null)
        {
            if (value == 1)
            {
                GetComponentsInChildren<Transform>()[1].GetComponent<Animator>().SetBool("IsDialog", true);
            }
            else
            {
                GetComponentsInChildren<Transform>()[1].GetComponent<Animator>().SetBool("IsDialog", false);
            }
        }
    }

    public void NextAction(int numCutscene)
    {
        // Looks up the cutscene manager by name (3 gives Manager_3) and runs its WaitPause on this
        // component.
        StartCoroutine(GameObject.Find("Manager_" + numCutscene).GetComponent<CinematicManager>().WaitPause(0, "Character", false));
    }
    public void DialogueDos(int value)
    {
        // Only value 1 has an effect.
        if (value == 1)
        {
            anim.SetInteger("NumAnimScenario", 1);
        }
    }
    public void SetCrushed(bool value)
    {
        // Read on grounded steps in FixedUpdate.
        crushDetected = value;
    }
    public GameController GetGameControllerScript()
    {
        return gameControllerScript;
    }
    public SoundScript GetSoundScript()
    {
        return soundScript;
    }
    public void SetImmobile(bool value)
    {
        immobile = value;
    }
    public void SetSpeedGround(float value)
    {
        // Becomes maxSpeed on the next physics step once depart is true.
        speedGround = value;
    }
    public GameObject GetBody1()
    {
        return body1;
    }
}
