using UnityEngine;

/// <summary>
/// Block that turns with the level; it keeps its orientation (0..3, as RotationController's
/// rotationState) up to date.
/// </summary>
public class BlocScript : MonoBehaviour
{
	public int position;

	//Nouvelle position après une rotation : -1 anti-horaire, 1 horaire, 2 demi-tour
	public void changeBloc(int sens)
	{
		if(sens == 2)
		{
			position = (position + 2) % 4;
		}
		else if(sens == -1)
		{
			position = (position + 3) % 4;
		}
		else
		{
			position = (position + 1) % 4;
		}
	}
}
