/*
 * On start, if the checkpoint reached matches _numCheckpoint, _cible is moved to this point's x
 * and y, keeping its own z. When _cible is the camera, its orthographic size and scroll setting
 * are also applied.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {

	public GameObject _cible;
	public bool _isCam;
	public float _zoom;
	public bool _scroll;
	public int _numCheckpoint = 1;
	// Use this for initialization
	void Start () {

		if (CheckpointController.checkpointControl._checkpoint && CheckpointController.checkpointControl._numCheckpoint == _numCheckpoint)
		{
			_cible.transform.position = new Vector3 (transform.position.x, transform.position.y, _cible.transform.position.z);
			if (_isCam)
				{
					_cible.GetComponent<Camera>().orthographicSize = _zoom;
					_cible.GetComponent<SmoothCamera2D>().activeScroll = _scroll;
				}
		}
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
