using UnityEngine;

/// <summary>
/// Grid that can be passed in one orientation only. RotationController flips state on each
/// quarter turn and moves the grid between layer 23 (state 1) and layer 22 (state 0).
/// </summary>
public class TraversableScript : MonoBehaviour
{
	public int state;
}
