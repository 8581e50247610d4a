/*
 * Boss controller that moves sideways to follow the player and fires a beam in cycles. Shoot
 * waits, fixes the target position, aims _originTir and shows prefire. FixedUpdate then grows
 * prefire's x scale to 1, swaps it for tir with its collider on, and shrinks tir back below 0.
 * After that it hides the beam and starts the next Shoot, unless _once is set or
 * GameController.end. StartBrain switches movement and shooting modes from outside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossBrain : MonoBehaviour
{
    public GameObject tir;
    public GameObject prefire;
    public GameObject _originTir;
    public GameObject _cibleTir;
    public GameObject _sourceMove;
    public GameObject _oeil2;
    public float speed = 4f;
    public float _tailleShot = 40f;
    public float _tailleShot2 = 40f;
    public float timeLoad = 0.1f;
    public float timeShoot = 0.01f;

    /// <summary>
    /// The x scale applied to tir while it shrinks, reset to 1 after each shot.
    /// </summary>
    private float _newScaleX = 1f;
    /// <summary>
    /// The x scale applied to prefire while it charges. It starts at 0 and grows by timeLoad per
    /// fixed step, so with 0.1 it goes 0, 0.1, 0.2 and so on until the scale passes 1.
    /// </summary>
    private float _newScaleX2;
    private bool _cooldownScale;
    private bool _cooldownPrefire;

    public bool _shootOK;
    public bool _moveOK;
    private Vector3 _trajectoire;
    private Vector3 _cibleFixed;
    private int sensSpeed = 1;

    private GameObject character;
    private bool _dontstop = false;
    public bool _stopShoot = false;
    public bool _once;

    // Start is called before the first frame update
    void Start()
    {
        character = Bibliotheque.bibliotheque["character"];
        if (_shootOK)
        {
            StartCoroutine(Shoot());
        }


    }

    void FixedUpdate()
    {

        if (_shootOK)
        {
            if (_cooldownScale)
            {
                // The scale is set before the decrement, so the check below sees the previous
                // value. With timeShoot 0.01, the beam lasts about a hundred fixed steps.
                tir.transform.localScale = new Vector3(_newScaleX, _tailleShot2, 1);
                _newScaleX -= timeShoot;
                if (tir.transform.localScale.x < 0)
                {
                    tir.transform.localScale = new Vector3(0, _tailleShot2, 1);
                    prefire.transform.localScale = new Vector3(0, _tailleShot, 1);
                    tir.GetComponent<SpriteRenderer>().enabled = false;
                    tir.GetComponent<Collider2D>().enabled = false;
                    _cooldownScale = false;
                    _newScaleX = 1f;
                    _oeil2.GetComponent<SpriteRenderer>().enabled = false;

                    if (!_once && !GameController.end)
                    {
                        StartCoroutine( Shoot());
                    }
                    
                }
            }

            if (!GameController.end && _cooldownPrefire)
            {
                // The aim is recomputed each charge step from the moving origin, but toward
                // _cibleFixed, which was captured in Shoot, so a moving target does not pull the
                // beam along.
                _trajectoire = _cibleFixed - _originTir.transform.position;
                RotateImage(_trajectoire);
                prefire.transform.localScale = new Vector3(_newScaleX2, _tailleShot, 1);
                _newScaleX2 += timeLoad;

                if (prefire.transform.localScale.x > 1)
                {
                    prefire.transform.localScale = new Vector3(1, _tailleShot, 1);
                    _cooldownPrefire = false;
                    _newScaleX2 = 0f;
                    prefire.GetComponent<SpriteRenderer>().enabled = false;
                    tir.GetComponent<SpriteRenderer>().enabled = true;
                    tir.GetComponent<Collider2D>().enabled = true;
                    // The live beam is placed where the charge graphic was.
                    tir.transform.position = prefire.transform.position;
                    _cooldownScale = true;
                }
            }
        }
        else
        {
            // With shooting off, _oeil2 is hidden on every fixed step.
            _oeil2.GetComponent<SpriteRenderer>().enabled = false;
        }

        if (!GameController.end)
        {
            if (_moveOK)
            {
                if(sensSpeed == 1)
                {
                    // Direction reverses once _sourceMove is 2 units past the player on the side
                    // it is heading. Example: moving right with the player at x 5, it turns at x >
                    // 7 and then heads left until x < 3. _dontstop disables reversing.
                    if (_sourceMove.transform.position.x > character.transform.position.x + 2f && !_dontstop)
                        sensSpeed *= -1;
                }

                if (sensSpeed == -1)
                {
                    if (_sourceMove.transform.position.x < character.transform.position.x - 2f && !_dontstop)
                        sensSpeed *= -1;
                }

                GetComponent<Rigidbody2D>().velocity = new Vector2(sensSpeed * speed, 0);

            }
            else
            {
                GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);

            }
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// The default -1 selects a random delay between 0.5 and 1.5 s; any other value is used as the
    /// delay in seconds.
    /// </summary>
    IEnumerator Shoot(float value = -1f)
    {
        if (value != -1)
        {
            yield return new WaitForSeconds(value);
        }
        else
        {
            yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));
        }
        _oeil2.GetComponent<SpriteRenderer>().enabled = true;
            _cibleFixed = _cibleTir.transform.position;
            _trajectoire = _cibleFixed - _originTir.transform.position;
            RotateImage(_trajectoire);
            tir.transform.localScale = new Vector3(1, _tailleShot2, 1);
            _cooldownPrefire = true;
            prefire.GetComponent<SpriteRenderer>().enabled = true;
    }

    IEnumerator CooldownCollider()
    {
        yield return new WaitForSeconds(0.1f);
        tir.GetComponent<Collider2D>().enabled = false;
    }

    void RotateImage(Vector2 velocity)
    {
        // Resetting the rotation first makes the following Rotate calls absolute instead of
        // cumulative.
        _originTir.transform.localRotation = Quaternion.Euler(0, 0, 0);

        float opp = Mathf.Abs(velocity.y);
        float adj = Mathf.Abs(velocity.x);
        float hyp = Mathf.Sqrt(Mathf.Pow(opp, 2) + Mathf.Pow(adj, 2));
        // This is the angle from the vertical axis. Each quadrant branch turns it into the
        // direction measured from +x: for (1, 1) the angle is 45 and the result is 90 - 45 = 45,
        // and for (-1, 0) it is 90 + 90 = 180.
        float angle = Mathf.Rad2Deg * Mathf.Asin(adj/hyp);

        if (velocity.x < 0 && velocity.y >= 0)
        {
            _originTir.transform.Rotate(new Vector3(0, 0, 90 + angle));
        }
        if (velocity.x >= 0 && velocity.y >= 0)
        {
            _originTir.transform.Rotate(new Vector3(0, 0, 90 - angle));
        }
        if (velocity.x < 0 && velocity.y < 0)
        {
            _originTir.transform.Rotate(new Vector3(0, 0, -90 - angle));
        }
        if (velocity.x >= 0 && velocity.y < 0)
        {
            _originTir.transform.Rotate(new Vector3(0, 0, -90 + angle));
        }
    }

    public void StartBrain(int value)
    {
        Debug.Log(value);
        switch (value)
        {
            case 0:
                _moveOK = true;
                _shootOK = true;
                StartCoroutine(Shoot());
                break;
            case 1:
                _moveOK = true;
                _shootOK = false;
                StopShoot();
                _dontstop = true;
                
                break;
            // Mode 2 only re-enables the flag and starts no Shoot itself, so firing resumes only
            // if a cycle or a Shoot coroutine is already pending.
            case 2:
                _shootOK = true;
                _stopShoot = false;
                break;
            case 3:
                _shootOK = false;
                StopShoot();
                break;
            case 4:
                shootEnd();
                break;
        }
    }

    private void StopShoot()
    {
        // The beam and charge are hidden at once, while _oeil2 stays visible for one more second
        // through CooldownOeil.
        tir.GetComponent<Collider2D>().enabled = false;
        tir.transform.localScale = new Vector3(0, _tailleShot2, 1);
        prefire.transform.localScale = new Vector3(0, _tailleShot, 1);
        tir.GetComponent<SpriteRenderer>().enabled = false;
        StartCoroutine(CooldownOeil());
    }

    IEnumerator CooldownOeil()
    {
        yield return new WaitForSeconds(1f);
        _oeil2.GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Re-enables shooting and fires after a fixed 0.5 s instead of a random delay.
    /// </summary>
    public void shootEnd()
    {
        _shootOK = true;
        StartCoroutine(Shoot(0.5f));
    }


}
