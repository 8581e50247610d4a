/*
 * Runs a five-round quiz between two characters. ChangeState cycles _state through three steps:
 * Rouxbot asks a question in a bubble, then the answer bubbles appear with the first one
 * highlighted, then vridniX speaks the chosen answer and the round counter grows. Update advances
 * the cycle on the validate or jump key, and moves the highlight with the change key or arrow keys
 * while answers are shown. After the fifth answer, the next press turns on the cinematic instead.
 * All texts come from LanguageManager keys built from the round and answer numbers.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SmartLocalization;

public class DialogChoiceController : MonoBehaviour {

    public Canvas _canvasvridniX;
    public Canvas _canvasRouxbot;

    public GameObject _targetvridniX;
    public GameObject _targetRouxbot;

    public GameObject _cinematic;

    GameObject _rouxbot;
    GameObject _vridniX;

    public Canvas[] _canvasIdee;
    public GameObject[] _targetIdee;

    int _state;
    int _numIdee;
    /// <summary>
    /// Counts rounds from 1; case 2 raises it, and once it reaches 6 the next press starts the
    /// cinematic.
    /// </summary>
    int _numDialogue = 1;

    bool _activeChoice = true;

    // Use this for initialization
    void Start () {
        _rouxbot = _targetRouxbot.transform.parent.gameObject;
        _vridniX = _targetvridniX.transform.parent.gameObject;

        // The first call runs case 0 with _numDialogue at 1, so the opening question uses key
        // RouxbotQuizzQ_0.
        ChangeState();
	}
	
	// Update is called once per frame
	void Update () {

        if (InputManager.instance.validateKey || InputManager.instance.jumpKey)
        {
            if (_activeChoice)
            {
                if (_numDialogue < 6)
                {
                    ChangeState();
                }
                else
                {
                    _canvasvridniX.enabled = false;
                    _cinematic.SetActive(true);
                    _activeChoice = false;
                }
            }
        }

        if (InputManager.instance.changeKey || InputManager.instance.keyPressed(KeyCode.RightArrow))
        {
            // _state holds the next step, so a value of 2 means case 1 just ran and the answer
            // bubbles are on screen.
            if (_state == 2)
            {
                // Wraps around; with three answers, index 2 moves to 0, and going left from 0
                // moves to 2.
                _numIdee++;

                if (_numIdee >= _canvasIdee.Length)
                {
                    _numIdee = 0;
                }

                ChangeFocus();
            }
        }

        if(InputManager.instance.keyPressed(KeyCode.LeftArrow))
        {
            if (_state == 2)
            {
                _numIdee--;

                if (_numIdee < 0)
                {
                    _numIdee = _canvasIdee.Length - 1;
                }

                ChangeFocus();
            }
        }
    }

    void ChangeFocus()
    {
        for (int i = 0; i < _canvasIdee.Length; i++)
        {
            if (i == _numIdee)
            {
                _canvasIdee[i].GetComponentInChildren<Text>().color = Color.yellow;
            }
            else
            {
                _canvasIdee[i].GetComponentInChildren<Text>().color = Color.white;
            }
        }
    }

    IEnumerator WaitBouche(GameObject obj, float valueWait)
    {
        yield return new WaitForSeconds(valueWait);
        // GetComponentsInChildren lists obj's own transform first, so index 1 is the first
        // transform below it; its Animator gets NumBouche set back to 0.
        obj.GetComponentsInChildren<Transform>()[1].GetComponent<Animator>().SetInteger("NumBouche", 0);
    }

    void ChangeState()
    {
        switch (_state)
        {
            case 0:
                _canvasvridniX.enabled = false;
                _canvasRouxbot.enabled = true;
                // Each bubble is placed at its target's position, shifted 5 units lower on z.
                _canvasRouxbot.transform.position = new Vector3(_targetRouxbot.transform.position.x, _targetRouxbot.transform.position.y, _targetRouxbot.transform.position.z - 5f);
                _canvasRouxbot.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("RouxbotQuizzQ_" + (_numDialogue - 1).ToString());

                _rouxbot.GetComponentsInChildren<Transform>()[1].GetComponent<Animator>().SetInteger("NumBouche", 1);
                StartCoroutine(WaitBouche(_rouxbot, 1f));
                // A zero wait resets vridniX's NumBouche on a later frame, while Rouxbot's stays
                // at 1 for one second.
                StartCoroutine(WaitBouche(_vridniX, 0f));
                SoundScript.instance.PlaySound("bulles", -1f, 0f);
                break;
            case 1:
                for (int i = 0; i < _canvasIdee.Length; i ++)
                {
                    _canvasIdee[i].enabled = true;
                    _canvasIdee[i].transform.position = new Vector3(_targetIdee[i].transform.position.x, _targetIdee[i].transform.position.y, _targetIdee[i].transform.position.z - 5f);
                    // Keys look like RouxbotQuizzA_2_3 for answer 3 of round 2; _targetIdee needs
                    // at least as many entries as _canvasIdee.
                    _canvasIdee[i].GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("RouxbotQuizzA_" + _numDialogue + '_' + (i + 1).ToString());

                    if(i == 0)
                    {
                        _canvasIdee[i].GetComponentInChildren<Text>().color = Color.yellow;
                    }
                    else
                    {
                        _canvasIdee[i].GetComponentInChildren<Text>().color = Color.white;
                    }
                }

                _numIdee = 0;
                break;
            case 2:
                _canvasRouxbot.enabled = false;

                for (int i = 0; i < _canvasIdee.Length; i++)
                {
                    _canvasIdee[i].enabled = false;
                }

                SoundScript.instance.PlaySound("bulles", -1f, 0f);

                _canvasvridniX.enabled = true;
                _canvasvridniX.transform.position = new Vector3(_targetvridniX.transform.position.x, _targetvridniX.transform.position.y, _targetvridniX.transform.position.z - 5f);
                // Uses the answer picked with _numIdee, before _numDialogue moves on to the next
                // round.
                _canvasvridniX.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("RouxbotQuizzA_" + _numDialogue + '_' + (_numIdee + 1).ToString());

                _numDialogue++;

                _vridniX.GetComponentsInChildren<Transform>()[1].GetComponent<Animator>().SetInteger("NumBouche", 1);
                StartCoroutine(WaitBouche(_vridniX, 0.5f));
                break;
        }

        _state++;

        // Keeps _state within 0 to 2, so the cycle restarts with the next question.
        if(_state > 2)
        {
            _state = 0;
        }
    }
}
