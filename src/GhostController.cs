/*
 * Starts the ghost's replay through GhostScript.GoStart: at once in chase mode (_coursePoursuite),
 * otherwise on the first frame with changeKey or a left or right arrow press, with _firstInput
 * allowing only one start.
 */
using UnityEngine;
using System.Collections;

public class GhostController : MonoBehaviour
{
    public GameObject _ghost;
    public bool _coursePoursuite;
    private bool _firstInput = true;
    // Use this for initialization
    void Start()
    {
        if (_coursePoursuite)
            StartCoroutine(StartGhost());
    }

    // Update is called once per frame
    void Update()
    {
        if (!_coursePoursuite)
            if (InputManager.instance.changeKey || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                if (_firstInput)
                {
                    _firstInput = false;
                    StartCoroutine(StartGhost());
                }
            }
    }

    private IEnumerator StartGhost()
    {
        yield return new WaitForSeconds(0f);
        StartCoroutine(_ghost.GetComponent<GhostScript>().GoStart());

    }
}
