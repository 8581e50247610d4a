/*
 * Records the character's positions while it moves and turns them into a jittered LineRenderer
 * stroke in the colour chosen on the canvas object named "toile". Update samples a position every
 * other frame and draws at most one recorded point per frame. The SetLine coroutine re-arms the
 * drawing flag between points. SetPeintureOK pauses or resumes recording. ErasePaint waits two
 * seconds before testing the points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Draws a line following the player's positions; the line is destroyed if none of its points lies on the canvas.
/// </summary>
public class Painting : MonoBehaviour{


    public Material material;

    private ArrayList playerPositions = new ArrayList();
    private Transform player;


    private int lengthOfLineRenderer;
    /// <summary>
    /// i is one more than the count of drawn vertices, j counts recorded positions, and k indexes
    /// the next recorded position to draw.
    /// </summary>
    private int i = 1;
    private int j;
    private int k;

    private bool start;
    private bool first = true;
    private bool okAdd = true;
    private bool peintureOK = true;
    private List<Vector3> linePositions = new List<Vector3>(); //Le vecteur les points par lequel le trait passe

    LineRenderer lineRenderer;

    Vector3 posDepart;

    private string path = string.Empty;
    private bool _isInside;

    CharacterControllerScript charaScript;

    void Start () {

        charaScript = Bibliotheque.bibliotheque["character"].GetComponent<CharacterControllerScript>();


        // Colour index 0 to 3 picks blue, red, green or yellow; any other index picks no material
        // path.
        switch (GameObject.Find("toile").GetComponent<PaintController>().GetNumColor())
        {
            case 0:
                path = "Materials/PaintBlue";
                break;
            case 1:
                path = "Materials/PaintRed";
                break;
            case 2:
                path = "Materials/PaintGreen";
                break;
            case 3:
                path = "Materials/PaintYellow";
                break;
        }
        material = Resources.Load(path) as Material;

        player = Bibliotheque.bibliotheque["character"].transform;

        // This is the stroke's origin: the character's start position, with z set from the canvas
        // position minus the canvas's z offset. Drawn points are offsets from it, read in this
        // object's local space.
        posDepart = new Vector3(player.transform.position.x, player.transform.position.y, GameObject.Find("toile").transform.position.z - GameObject.Find("toile").GetComponent<PaintController>().GetZPos());

        lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        lineRenderer.material = material;
        lineRenderer.SetWidth(0.35f, 0.35f);
        lineRenderer.useWorldSpace = false;
        lineRenderer.SetVertexCount(lengthOfLineRenderer);
        
    }
    
	void Update () {

        if (charaScript.depart && peintureOK)
        {
            // okAdd toggles every moving frame, so only every second frame is recorded. For
            // example, 60 moving frames give 30 positions.
            if(okAdd)
            {
                playerPositions.Add(player.transform.position);
                j++;
            }
            okAdd = !okAdd;
        }

        // The first movement arms drawing through SetLine. Because first then stays false, this
        // happens only once.
        if (charaScript.depart && first)
        {
            first = false;
            StartCoroutine(SetLine(0.0f));
        }

        // One vertex is added per frame, at most, and only for a recorded position not yet drawn.
        // Each point is jittered by up to 0.1 on x and y.
        if (start && peintureOK && k < playerPositions.Count)
        {
            lineRenderer.SetVertexCount(lengthOfLineRenderer + i);
            Vector3 pos = (Vector3)playerPositions[k];
            linePositions.Add(new Vector3(pos.x - posDepart.x + Random.Range(0.0f, 0.1f), pos.y - posDepart.y + Random.Range(0.0f, 0.1f), GameObject.Find ("toile").transform.position.z - GameObject.Find ("toile").GetComponent<PaintController>().GetZPos()));
            // The vertex index i - 1 equals k before it is incremented. For example, the third
            // drawn point goes to index 2, with the count raised to 3.
            lineRenderer.SetPosition(lengthOfLineRenderer + (i - 1), linePositions[linePositions.Count - 1]);
            // Clearing start and restarting SetLine with 0 seconds pushes the next vertex to a
            // later frame, since WaitForSeconds yields at least one frame.
            start = false;
            StartCoroutine(SetLine(0.0f));
            k++;
            i++;
        }
    }

    IEnumerator SetLine(float timeWait)
    {
        yield return new WaitForSeconds(timeWait);
        start = true;
    }

    public void SetPeintureOK(bool value)
    {
        peintureOK = value;
        // Changing the state also drops every recorded position.
        playerPositions.Clear();

    }

    public Transform GetPlayer()
    {
        return player;
    }

    //Permet de détruire un gameObject si on est pas en collision avec la toile.
    public IEnumerator ErasePaint()
    {
        GameObject toile = GameObject.Find("toile");

        yield return new WaitForSeconds(2.0f);
        // The loop stops at the first point inside. Each point is placed in world space by adding
        // this object's position and compared against the canvas renderer's bounds centred on the
        // canvas position. For example, a canvas at x 0 with width 4 accepts x strictly between -2
        // and 2.
        for (int i = 0; !_isInside && i < linePositions.Count; i++) {
            if ((transform.position.x + linePositions[i].x) > (toile.transform.position.x - (toile.GetComponent<Renderer>().bounds.size.x / 2.0f)))
            {
                if ((transform.position.x + linePositions[i].x) < (toile.transform.position.x + (toile.GetComponent<Renderer>().bounds.size.x / 2.0f)))
                {
                    if ((transform.position.y + linePositions[i].y) < (toile.transform.position.y + (toile.GetComponent<Renderer>().bounds.size.y / 2.0f)))
                    {
                        if ((transform.position.y + linePositions[i].y) > (toile.transform.position.y - (toile.GetComponent<Renderer>().bounds.size.y / 2.0f)))
                        {
                            Debug.Log(linePositions[i].x);
                            Debug.Log(linePositions[i].y);
                            _isInside = true;
                            Debug.Log(i);
                            Debug.Log("okkkkkkkk");
                        }
                    }
                }
            }
        }
        if (!_isInside)
        {
            Destroy(gameObject);
        }
    }
}
