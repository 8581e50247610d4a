using UnityEngine;

/// <summary>
/// The painting canvas ("toile"). While the colour is on and the hero runs, a stroke (Painting)
/// follows him; when the colour goes off or painting ends, the stroke stops and is erased unless
/// it touches the canvas.
/// </summary>
public class PaintController : MonoBehaviour
{
	//0 bleu, 1 rouge, 2 vert, 3 jaune
	public int _numColor;
	//Distance des traits devant la toile
	public float _zPos = 0.5f;
	public bool _colorOK = true;

	private CharacterControllerScript charaScript;
	private Painting stroke;

	void Start()
	{
		charaScript = Bibliotheque.bibliotheque["character"].GetComponent<CharacterControllerScript>();
	}

	void Update()
	{
		// A new stroke starts where the hero is, at z 0: its points are local to it.
		if(_colorOK && stroke == null && charaScript.depart)
		{
			Vector3 pos = charaScript.transform.position;
			GameObject trait = new GameObject("Trait");
			trait.transform.position = new Vector3(pos.x, pos.y, 0);
			stroke = trait.AddComponent<Painting>();
		}
	}

	public int GetNumColor()
	{
		return _numColor;
	}

	public float GetZPos()
	{
		return _zPos;
	}

	public void SetColorOK(bool value)
	{
		_colorOK = value;
		if(!value)
		{
			EndStroke();
		}
	}

	//Quitte la peinture : le trait en cours s'arrête
	public void ExitPaint()
	{
		_colorOK = false;
		EndStroke();
	}

	//Arrête le trait en cours ; il est effacé 2 s plus tard s'il n'a aucun point sur la toile
	void EndStroke()
	{
		if(stroke != null)
		{
			stroke.SetPeintureOK(false);
			stroke.StartCoroutine(stroke.ErasePaint());
			stroke = null;
		}
	}
}
