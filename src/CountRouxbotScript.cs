using UnityEngine;

public class CountRouxbotScript : MonoBehaviour {

    public GameObject _startCS;
    public int _countdownRouxbot;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// The cutscene starts only when the count hits exactly zero; further calls push it negative
    /// without retriggering.
    /// </summary>
    public void DecreaseCountdown()
    {
        _countdownRouxbot -= 1;

        if(_countdownRouxbot == 0)
        {
            _startCS.SetActive(true);
        }
    }
}
