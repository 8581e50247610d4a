using UnityEngine;

public class TestVideo : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(Input.GetKeyDown (KeyCode.DownArrow))
		{
			Renderer r = GetComponent<Renderer>();
			// Assumes the material's main texture is a MovieTexture; the cast throws otherwise.
			MovieTexture movie = (MovieTexture)r.material.mainTexture;
			
			if(movie.isPlaying)
			{
				movie.Pause();
			}
			else
			{
				movie.Play();
			}
		}
	}
}
