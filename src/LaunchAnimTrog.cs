using UnityEngine;

/// <summary>
/// Drives a Trogoglux's visual in cutscenes: the expression goes to the Animator of the child that
/// carries VisuelPersoFunctions.
/// </summary>
public class LaunchAnimTrog : MonoBehaviour
{
	public void ChangeExpression(int value)
	{
		GetComponentInChildren<VisuelPersoFunctions>().GetComponent<Animator>().SetInteger("Expression", value);
	}
}
