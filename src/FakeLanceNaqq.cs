/*
 * Decoy lance that slides out to _posShow after ShowLance. After HideLance, it jumps to _posHide,
 * waits half a second, then glides back to where it started. All moves are in local space, at a
 * fixed distance per frame; if both flags are set, both moves apply in the same frame.
 */
using UnityEngine;
using System.Collections;

public class FakeLanceNaqq : MonoBehaviour
{

    bool _hide;
    bool _show;
    Vector3 _posDepart;

    public Vector3 _posHide;
    public Vector3 _posShow;

    // Use this for initialization
    void Start()
    {
        _posDepart = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (_hide)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _posDepart, 0.01f);
            // MoveTowards returns the target exactly once it is within range, so this equality
            // check ends the move.
            if (transform.localPosition == _posDepart)
            {
                _hide = false;
            }
        }

        if (_show)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _posShow, 0.02f);
            if (transform.localPosition == _posShow)
            {
                _show = false;
            }
        }
    }

    public IEnumerator HideLance()
    {
        transform.localPosition = _posHide;
        yield return new WaitForSeconds(0.5f);
        _hide = true;
    }

    public void ShowLance()
    {
        _show = true;
    }
}
