/*
 * Saves a single screenshot: on the first OnPostRender of the camera it sits on, it copies the
 * whole screen into an RGB texture, encodes it as PNG and writes SavedScreen.png under
 * Application.dataPath.
 */
using UnityEngine;

public class CaptureScript : MonoBehaviour {

    int width1;
    int height1;

    Texture2D tex;
    private bool grab = true;

	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {

    }

    void OnPostRender()
    {
        if (grab)
        {
            width1 = Screen.width;
            height1 = Screen.height;
            Debug.Log(GetComponent<Camera>().fieldOfView);
            tex = new Texture2D(width1, height1, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width1, height1), 0, 0);
            tex.Apply();

            byte[] bytes = tex.EncodeToPNG();
            Destroy(tex);

            System.IO.File.WriteAllBytes(Application.dataPath + "/SavedScreen.png", bytes);
            // Clearing grab makes the capture run only once.
            grab = false;
        }
    }
}
