using UnityEngine;

/// <summary>
/// Holds one sprite array per world, indexed by world.
/// </summary>
public class StockImages : MonoBehaviour {

	[System.Serializable]
	public class WorldBloc
	{
		public Sprite[] _blocs;	
	}

	public WorldBloc[] _worlds;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
