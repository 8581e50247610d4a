/*
 * On the first entry of the trigger collider vridniX, lifts _herbe's children to local y 50,
 * activates _platform, moves it 60 units right at this trigger's height, and clears _first on the
 * platform's component.
 */
using UnityEngine;

public class TriggerTPPlatform : MonoBehaviour {

	public GameObject _platform;
	public GameObject _herbe;

	private bool _first = false;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.isTrigger && other.name == "vridniX" && !_first)
		{
			// Index 0 is skipped because GetComponentsInChildren returns _herbe's own Transform
			// first.
			for(int i = 1; i < _herbe.GetComponentsInChildren<Transform>().Length; i++)
			{
				_herbe.GetComponentsInChildren<Transform>()[i].transform.localPosition = new Vector3(_herbe.GetComponentsInChildren<Transform>()[i].transform.localPosition.x, 50.0f, _herbe.GetComponentsInChildren<Transform>()[i].transform.localPosition.z);
			}
			_first = true;
			_platform.SetActive(true);
			_platform.transform.position = new Vector3(_platform.transform.position.x + 60.0f, this.transform.position.y, this.transform.position.z);
			// Clearing _first on the platform's script lets that one fire again.
			_platform.GetComponent<TriggerTPPlatform>().SetFirst(false);

		}

	}

	public void SetFirst(bool value)
	{
		_first = value;
	}
}
