/*
 * Drives a chasing creature that follows the leader transform and slides along obstacles when it
 * gets stuck. It takes hits from fast-moving crates and kills the player on contact. Start arms a
 * one-second delay before the chase begins. After that, FixedUpdate sets the Rigidbody2D velocity
 * each physics step, detects stalls on each axis from the movement since the previous step, and
 * turns crate contact into hits. The trigger callbacks keep nbColliding and the crate-contact
 * flags that FixedUpdate reads. The second hit starts the death: KillToutou slows time,
 * FixedUpdate later calls AfterKill, and SlowKill plays the death and destroys the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class FollowerScript : MonoBehaviour {

    /// <summary>
    /// Target chased every physics step; while it is null the follower's velocity is held at zero.
    /// </summary>
    public Transform leader;
    /// <summary>
    /// Chase direction scaled so its larger component is 1 or -1; it keeps its value between steps.
    /// </summary>
    Vector2 newDir = new Vector2();
    /// <summary>
    /// Axis-aligned slide direction used during a single block, either (0, sensY) or (sensX, 0).
    /// </summary>
    Vector2 dirBlocked = new Vector2();
    Vector2 dir;

    float newX;
    float newY;


    /// <summary>
    /// Seconds of stalled motion on each axis while touching a trigger; passing 0.75 turns into a
    /// block.
    /// </summary>
    float timeStopX;
    float timeStopY;
    /// <summary>
    /// Seconds a crate has stayed in contact while moving faster than 0.75 on an axis; passing 0.15
    /// turns into a hit.
    /// </summary>
    float timeDamage;

    public float forceImpulsion;
    public float speed;
    private int lifePoints = 2;

    /// <summary>
    /// sensX and sensY pick the slide side of a single block; newSensX and newSensY pick the dash
    /// side of a double block and flip after each use.
    /// </summary>
    int sensX;
    int sensY;
    int newSensX;
    int newSensY;

    Vector2 oldPos;

    bool blocked;
    bool doubleBlocked;
    bool blockX;
    bool blockY;
    bool stillColliding;
    bool firstX;
    bool firstY;
    /// <summary>
    /// Set after a sustained-contact hit, so the same crate contact cannot hit again until
    /// OnTriggerExit2D clears it.
    /// </summary>
    bool reHit;
    /// <summary>
    /// True during the one-second cooldown after a hurt; no hit lands while it is set.
    /// </summary>
    bool hurted;
    bool isKilled;
    bool firstKill;

    public GameObject starter;
    public GameObject starter2;

    public GameObject stopper;

    /// <summary>
    /// Raised on trigger enter and lowered on exit. Stall detection only counts while it is not
    /// zero, so standing still in open space is not a block.
    /// </summary>
    int nbColliding;
    float Xbloquant;
    float Ybloquant;

    GameObject gameController;
    GameController gameControllerScript;
    SoundScript soundScript;
    float timeWaitAfterKill;
    bool go;
    bool playerDead;

    public LayerMask vridnix;
    // Use this for initialization
    void Start() {
        // Shared objects come from the Bibliotheque lookup, so these keys must be registered
        // before this Start runs.
        gameController = Bibliotheque.bibliotheque["gameController"];
        gameControllerScript = gameController.GetComponent<GameController>();
        soundScript = Bibliotheque.bibliotheque["soundScript"].GetComponent<SoundScript>();
        oldPos = transform.position;

        // One coin flip gives both axes the same sign. For example, all -1 sends the first
        // double-block dashes down or left.
        if(Random.Range(0, 2) == 0) {
            sensX = 1;
            sensY = 1;
            newSensX = 1;
            newSensY = 1;
        }
        else {
            sensX = -1;
            sensY = -1;
            newSensX = -1;
            newSensY = -1;
        }

        firstX = false;
        firstY = false;
        stillColliding = false;
        reHit = false;
        blockX = false;
        blockY = false;
        isKilled = false;
        firstKill = false;
        go = false;

        // Chasing and every check in FixedUpdate wait for go, which LetsGo sets one second later.
        StartCoroutine(LetsGo());

        GetComponent<AudioSource>().volume = SoundControl.control.volumeFX;

        if(SceneManager.GetActiveScene().name == "level1_midBoss" && !SoundScript.instance.GetIsPlaying("Buddy")) {
            SoundScript.instance.LaunchMusic("Buddy", 2f);
        }
        // Restores normal time, which KillToutou lowers to 0.2.
        Time.timeScale = 1;
    }

    // Update is called once per frame
    void Update() {
        
    }

    void FixedUpdate() {
        // Chases only while the player lives, a leader exists, this one is not dying, the start
        // delay has passed and no rotation is running. Otherwise the else branch stops the body.
        if(!gameControllerScript.getCharaIsDead() && leader != null && !isKilled && go && !GameController.rotationNow) {
            Vector2 dirTemp = leader.position - transform.position;

            // Dividing by the larger absolute component makes that component 1 or -1 and scales
            // the other: a leader offset of (4, -2) gives (1, -0.5). When both components are
            // equal, including zero, newDir keeps its previous value.
            if(Mathf.Abs(dirTemp.x) > Mathf.Abs(dirTemp.y)) {
                newDir.x = (dirTemp.x) / Mathf.Abs(dirTemp.x);
                newDir.y = (dirTemp.y) / Mathf.Abs(dirTemp.x);
            }
            else if(Mathf.Abs(dirTemp.x) < Mathf.Abs(dirTemp.y)) {
                newDir.x = (dirTemp.x) / Mathf.Abs(dirTemp.y);
                newDir.y = (dirTemp.y) / Mathf.Abs(dirTemp.y);
            }

            if(!blocked && !doubleBlocked) {
                // Time.deltaTime is the fixed step inside FixedUpdate, so speed 180 with a 0.02 s
                // step gives a velocity of 3.6 on the dominant axis.
                GetComponent<Rigidbody2D>().velocity = newDir * speed * Time.deltaTime;
            }
            else if(!doubleBlocked) {
                GetComponent<Rigidbody2D>().velocity = speed * dirBlocked * Time.deltaTime;
            }

        }
        else {
            GetComponent<Rigidbody2D>().velocity = new Vector2();
        }

        if(!gameControllerScript.getCharaIsDead() && leader != null && !isKilled && go && !GameController.rotationNow) {
            //Detection du déblocage en X
            if(Mathf.Abs(transform.position.x - oldPos.x) < 0.01f && nbColliding != 0) {
                timeStopX += Time.deltaTime;
            }
            else {
                GetComponent<Animator>().SetBool("Dash", false);
                blocked = false;
                blockX = false;
                timeStopX = 0;
                firstX = false;
            }

            //Blocage en X
            if(timeStopX > 0.75f) {
                if(!blockY) {
                    Xbloquant = transform.position.x;
                    GetComponent<Animator>().SetBool("Dash", true);
                    blocked = true;
                    blockX = true;
                    if(!firstX) {
                        if(leader.position.y - transform.position.y > 0) {
                            sensY = 1;
                        }
                        else {
                            sensY = -1;
                        }
                    }
                    dirBlocked = new Vector2(0, sensY);
                    firstX = true;
                }
                else {
                    //Double block
                    if(!doubleBlocked) {
                        DoubleBlocked();
                    }
                }
            }
            //Detection du déblocage en Y
            if(Mathf.Abs(transform.position.y - oldPos.y) < 0.01f && nbColliding != 0) {
                timeStopY += Time.deltaTime;
            }
            else {
                // A slide along Y out of an X block keeps its dash.
                if(!blockX) {
                    GetComponent<Animator>().SetBool("Dash", false);
                    blocked = false;
                }
                blockY = false;
                timeStopY = 0;
                firstY = false;
            }

            //Blocage en Y
            if(timeStopY > 0.75f) {
                // The Y block is gated on firstX rather than on blockY, so once an X slide has
                // started, a Y stall becomes a double block.
                if(!firstX) {
                    Ybloquant = transform.position.y;
                    GetComponent<Animator>().SetBool("Dash", true);
                    blocked = true;
                    blockY = true;
                    if(!firstY) {
                        if(leader.position.x - transform.position.x > 0) {
                            sensX = 1;
                        }
                        else {
                            sensX = -1;
                        }
                    }
                    dirBlocked = new Vector2(sensX, 0);
                    firstY = true;
                }
                else {
                    //Double block
                    if(!doubleBlocked) {
                        DoubleBlocked();
                    }
                }
            }

            // Stored after both axis checks, so the next step compares against this step's
            // position.
            oldPos = transform.position;

            // Sustained contact with a moving crate hurts after 0.15 s. reHit limits this to one
            // hit per contact, and while hurted is set the hit is used up without effect.
            if(stillColliding) {
                timeDamage += Time.deltaTime;
            }
            else {
                timeDamage = 0;
            }
            if(timeDamage > 0.15f && !reHit) {
                if(!hurted) {
                    if(lifePoints > 1) {
                        HurtToutou();
                    }
                    else {
                        KillToutou();
                    }
                }
                timeDamage = 0;
                reHit = true;
            }

            // Kills the player once, when any collider on the vridnix layers lies within 0.2 of
            // the centre; playerDead stops it repeating.
            if(Physics2D.OverlapCircle(transform.position, 0.2f, vridnix) && !playerDead) {
                playerDead = true;
                KillThePlayer();
            }
        }
        else if(isKilled && !firstKill) {
            timeWaitAfterKill += Time.deltaTime;

            if(timeWaitAfterKill > 0.5f) {
                firstKill = true;
                AfterKill();
            }
        }

        
    }

    //Lets go après la cinématique
    IEnumerator LetsGo() {
        yield return new WaitForSeconds(1);
        go = true;
    }

    /// <summary>
    /// Dashes along the axis the leader is not mostly on. A mostly horizontal offset passes 0,
    /// which gives a vertical dash, and a mostly vertical offset passes 1, which gives a horizontal
    /// dash.
    /// </summary>
    void DoubleBlocked() {
        blocked = false;
        doubleBlocked = true;
        Vector2 dirTemp = leader.position - transform.position;

        if(Mathf.Abs(dirTemp.x) > Mathf.Abs(dirTemp.y)) {
            StartCoroutine(DashDoubleBlocked(0));
        }
        else if(Mathf.Abs(dirTemp.x) < Mathf.Abs(dirTemp.y)) {
            StartCoroutine(DashDoubleBlocked(1));
        }
    }

    //0 = delta X, 1 = delta Y
    IEnumerator DashDoubleBlocked(int sens) {
        // Sets the velocity once, then flips the sign so the next double block dashes the other
        // way. After 0.75 s it clears the block state and both stall timers so detection starts
        // over.
        Vector2 dashDir = new Vector2();
        if(sens == 0) {
            dashDir = new Vector2(0, newSensY);
            newSensY *= -1;
        }
        if(sens == 1) {
            dashDir = new Vector2(newSensX, 0);
            newSensX *= -1;
        }
        GetComponent<Rigidbody2D>().velocity = dashDir * speed * Time.deltaTime;
        yield return new WaitForSeconds(0.75f);
        doubleBlocked = false;
        firstX = false;
        firstY = false;
        timeStopX = 0;
        timeStopY = 0;
    }

    //Son de fin de jeu (nul)
    void KillThePlayer() {
        // Marking the character dead also stops the chase through the first test in FixedUpdate.
        // The Buddy music stops only when no object named caisse is found.
        soundScript.PlaySound("end_failure", -1);

        gameControllerScript.setCharaIsDead(true);

        SoundScript.instance.stopMusic("The Watcher");
        if(GameObject.Find("caisse") == null) {
            SoundScript.instance.stopMusic("Buddy");
        }
    }

    void OnTriggerEnter2D(Collider2D other) {
        // Counts every trigger, not only crates, for the stall check.
        nbColliding++;

        if(other.tag == "Caisse") {
            // A crate moving faster than 3.5 on either axis, in either direction, hurts Toutou.
            if(other.GetComponent<Rigidbody2D>().velocity.x > 3.5f || other.GetComponent<Rigidbody2D>().velocity.x < -3.5f || other.GetComponent<Rigidbody2D>().velocity.y > 3.5f || other.GetComponent<Rigidbody2D>().velocity.y < -3.5f) {
                if(!hurted) {
                    if(lifePoints > 1) {
                        HurtToutou();
                    }
                    else {
                        KillToutou();
                    }
                }
            }
        }
    }

    void OnTriggerStay2D(Collider2D other) {
        if(other.tag == "Caisse") {
            // Same test as the entry check, with a 0.75 threshold.
            if(other.GetComponent<Rigidbody2D>().velocity.x > 0.75f || other.GetComponent<Rigidbody2D>().velocity.x < -0.75f || other.GetComponent<Rigidbody2D>().velocity.y > 0.75f || other.GetComponent<Rigidbody2D>().velocity.y < -0.75f) {
                // FixedUpdate turns 0.15 s of this into a hit.
                stillColliding = true;
            }
            else {
                stillColliding = false;
            }
        }
    }

    /// <summary>
    /// Starts the death. It slows time to 0.2, sets isKilled so FixedUpdate zeroes the velocity,
    /// and disables every Collider2D so no more triggers or hits arrive.
    /// </summary>
    void KillToutou() {
        starter2.SetActive(true);
        Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>().echapOK = false;
        Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<CameraShake>().Shake(Camera.main.gameObject, .003f, .2f);
        SoundScript.instance.stopMusic("Buddy", 1f);
        SoundScript.instance.PlaySound("Toutou_preDeath");
        Time.timeScale = 0.2f;
        isKilled = true;
        GetComponent<AudioSource>().enabled = false;
        GetComponent<Animator>().SetBool("Hurt", true);
        for(int i = 0; i < GetComponents<Collider2D>().Length; i++) {
            GetComponents<Collider2D>()[i].enabled = false;
        }
    }


    /// <summary>
    /// Runs once from FixedUpdate after the kill delay. It restores normal time, enables player
    /// control and hands over to SlowKill.
    /// </summary>
    void AfterKill() {
        Time.timeScale = 1;
        stopper.SetActive(true);
        Bibliotheque.bibliotheque["cinematicScripts"].GetComponent<ActionEnableControl>().EnableControl(GameObject.FindGameObjectWithTag("Player"), 0);
        StartCoroutine(SlowKill());
    }

    /// <summary>
    /// Timed death sequence of about 2.2 s at normal time scale, ending with the object destroyed.
    /// </summary>
    IEnumerator SlowKill() {
        yield return new WaitForSeconds(1);
        GetComponent<Animator>().SetBool("Hurt", true);
        yield return new WaitForSeconds(0.2f);
        SoundScript.instance.StopSound("Toutou_preDeath");
        SoundScript.instance.PlaySound("Toutou_Death");
        SoundScript.instance.LaunchMusic("wind", 2f);
        GetComponent<Animator>().SetBool("Death", true);
        starter.SetActive(true);
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }


    /// <summary>
    /// lifePoints is lowered before the test. From the starting 2 a hit leaves 1 and takes the else
    /// branch, which hides the wound sprite and raises speed to 210.
    /// </summary>
    void HurtToutou() {
        hurted = true;
        SoundScript.instance.PlaySound("Toutou_Hurt");
        GetComponent<Animator>().SetBool("Hurt", true);
        lifePoints--;
        if(lifePoints == 2) {
            ShowBlessure(true);
            speed = 180;
        }
        else {
            ShowBlessure(false);
            speed = 210;
        }
        GetComponent<Animator>().SetInteger("LifePoints", lifePoints);
        StartCoroutine(CooldownHurt());
    }

    void ShowBlessure(bool value) {
        // Index 0 of GetComponentsInChildren is this object's own Transform, so index 1 is the
        // first child in hierarchy order. That child must carry a SpriteRenderer.
        GetComponentsInChildren<Transform>()[1].GetComponent<SpriteRenderer>().enabled = value;
    }

    /// <summary>
    /// Plays the Hurt animation for 0.2 s, then keeps hits blocked for 0.8 s more, one second in
    /// all.
    /// </summary>
    IEnumerator CooldownHurt() {
        yield return new WaitForSeconds(0.2f);
        GetComponent<Animator>().SetBool("Hurt", false);
        yield return new WaitForSeconds(0.8F);
        hurted = false;
    }

    void OnTriggerExit2D(Collider2D other) {
        nbColliding--;

        // A crate leaving ends sustained contact and allows a sustained hit again on the next
        // contact.
        if(other.tag == "Caisse") {
            stillColliding = false;
            reHit = false;
        }
    }

    /// <summary>
    /// Hides the follower without destroying it and activates starter after one second.
    /// </summary>
    public void KillRenderer() {
        GetComponent<Animator>().enabled = false;
        GetComponent<Renderer>().enabled = false;
        StartCoroutine(SlowKill2());
    }

    IEnumerator SlowKill2() {
        yield return new WaitForSeconds(1);
        starter.SetActive(true);
    }
}
