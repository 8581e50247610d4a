/*
 * Animates a camera's viewport width between full (1) and half (0.5), anchored at the left edge.
 * The Up arrow starts a shrink and the Down arrow a widen. FixedUpdate then moves the width 0.02
 * per physics step, snaps to the limit and resets _typeCam to 0. The _trait image is shown when a
 * shrink ends and hidden when a widen starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class DoubleCameraScript : MonoBehaviour {

    //State variable
    int _typeCam;

    public Camera _camera;

    public Image _trait;

    float _step;

    float _lowLimit = 0.5f;
    float _highLimit = 1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            ChangeCam(-1);
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            ChangeCam(1);
        }
    }

    void FixedUpdate()
    {
        if (_typeCam == -1)
        {
            if (_camera.rect.width > _lowLimit)
            {
                // Width is checked before it is set. A shrink started partway, at 0.7, therefore
                // first jumps to 1, because _step restarts there.
                _camera.rect = new Rect(0f, 0f, _step, 1.07f);
                _step -= 0.02f;
            }
            else
            {
                _camera.rect = new Rect(0f, 0f, _lowLimit, 1.07f);
                _trait.enabled = true;
                _typeCam = 0;
            }
        }
        else if (_typeCam == 1)
        {
            if (_camera.rect.width < _highLimit)
            {
                _camera.rect = new Rect(0f, 0f, _step, 1.07f);
                _step += 0.02f;
            }
            else
            {
                // A widen asked for while already at full width lands here on its first step.
                _camera.rect = new Rect(0f, 0f, _highLimit, 1.07f);
                _typeCam = 0;
            }
        }
    }

    public void ChangeCam(int type)
    {    
        _typeCam = type;

        if (_typeCam == -1)
        {
            _step = 1f;
        }
        else if (_typeCam == 1)
        {
            _trait.enabled = false;
            _step = 0.5f;
        }
    }
}
