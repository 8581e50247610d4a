/*
 * Records the player's path and replays it as a chasing ghost. GoStart waits _timeWait1, then
 * Update appends the player's position (keeping the ghost's own z) and a scale to two parallel
 * lists each frame. Playback starts after _timeWait2 and moves the ghost along those lists one
 * entry per frame. Touching the trigger named vridniX kills the character; once GameController.end
 * is set, the ghost instead glides toward _zoneExit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GhostScript : MonoBehaviour
{
    public Transform player;
    public Transform _alternateScale;
    public GameObject _zoneExit;
    private int i;
    private int j;
    private int k;
    private bool start;
    private Vector3 posMoment;
    private List<Vector3> playerPositions = new List<Vector3>();
    private List<Vector3> playerScale = new List<Vector3>();
    private float startTime;
    private float journeyLength;
    public float speed;
    private CharacterControllerScript charaScript;
    private GameController gameControllerScript;
    private bool okAdd = true;
    private Animator anim;
    public LayerMask whatIsGround;
    public Transform groundCheck;
    public Transform ceilingCheck;
    public Transform wallCheck;
    public float _timeWait1;
    public float _timeWait2 = 0.5f;
    private bool _firstInput = true;
    private bool grounded;
    private bool ceiled;
    private bool walled;

    public bool _startPlayback = true;

    // Use this for initialization
    void Start()
    {
        charaScript = Bibliotheque.bibliotheque["character"].GetComponent<CharacterControllerScript>();
        gameControllerScript = Bibliotheque.bibliotheque["gameController"].GetComponent<GameController>();
        anim = GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<Animator>();
    }

    public IEnumerator GoStart()
    {
        yield return new WaitForSeconds(_timeWait1);
        start = true;
        startTime = Time.time;
        if (_startPlayback)
            StartCoroutine(Playback());
    }

    // Update is called once per frame
    void Update()
    {

        if (start && charaScript != null && charaScript.getIsEnded() == false && GameController.echap == false)
        {
            playerPositions.Add(new Vector3(player.transform.position.x, player.transform.position.y, transform.position.z));
            // The scale is copied from the player only when it is named vridniX; otherwise
            // _alternateScale supplies it.
            if (player.name == "vridniX")
            {
                playerScale.Add(player.transform.localScale);
            }
            else
            {
                playerScale.Add(_alternateScale.transform.localScale);
            }
        }
        if (GameController.end == true && charaScript.getIsEnded() == false && GameController.echap == false)
        {
            if (_zoneExit.transform.position.y >= transform.position.y)
            {
                anim.SetInteger("EtatSaut", 1);
            }
            else
            {
                anim.SetInteger("EtatSaut", -1);
            }
            // Moves 0.05 units per frame, so the glide speed depends on frame rate.
            transform.position = Vector2.MoveTowards(transform.position, _zoneExit.transform.position, 0.05f);
        }
    }


    private void FixedUpdate()
    {
        grounded = Physics2D.OverlapCircle(new Vector2(groundCheck.position.x, groundCheck.position.y + 0.1f), 0.1f, whatIsGround);
        ceiled = Physics2D.OverlapCircle(new Vector2(ceilingCheck.position.x, ceilingCheck.position.y - 0.1f), 0.1f, whatIsGround);
        // Circles of radius 0.1 are offset 0.1 toward the ground, down from the ceiling check and
        // left of the wall check.
        walled = Physics2D.OverlapCircle(new Vector2(wallCheck.position.x - 0.1f, wallCheck.position.y), 0.1f, whatIsGround);
        anim.SetBool("Ground", grounded);
        anim.SetBool("Ceiling", ceiled);
        anim.SetBool("Wall", walled);
    }

    public IEnumerator Playback()
    {

        yield return new WaitForSeconds(_timeWait2);
        // The deepest child's sprite is shown only once playback begins.
        GetComponentsInChildren<Transform>()[GetComponentsInChildren<Transform>().Length - 1].GetComponent<SpriteRenderer>().enabled = true;
        int k = 0;
        while (GameController.end == false && GameController.echap == false)
        {
            // On the first pass k is 0 and becomes 1. From then on each frame shows entry 1 and
            // removes entry 0. With Update adding one entry per frame, the lists work as a queue
            // whose length, the entries recorded before playback began, sets the ghost's lag.
            transform.position = playerPositions[k];
            transform.localScale = playerScale[k];
            if (k > 0)
            {

                // The animator is given Depart when x changes, and a rising or falling jump state
                // from the y change between consecutive entries.
                if (playerPositions[k].x != playerPositions[k - 1].x)
                {
                    anim.SetBool("Depart", true);
                }
                if (playerPositions[k].y >= playerPositions[k - 1].y)
                {
                    anim.SetInteger("EtatSaut", 1);
                }
                else
                {
                    anim.SetInteger("EtatSaut", -1);
                }
                playerPositions.RemoveAt(k - 1);
                playerScale.RemoveAt(k - 1);
            }
            else
            {
                k = k + 1;
            }
            yield return null;
        }
    }
    private IEnumerator RemoveTab(int index)
    {
        yield return new WaitForSeconds(1f);
        playerPositions.RemoveAt(index);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log(other.name);
        // Only a trigger collider named vridniX counts, and only before the level has ended.
        if (other.isTrigger && other.name == "vridniX" && GameController.end == false)
        {
            gameControllerScript.setCharaIsDead(true);
            SoundScript.instance.PlaySound("end_failure");
        }
    }

}
