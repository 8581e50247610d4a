/*
 * Empty MonoBehaviour component; attached to an object, it does nothing.
 */
using UnityEngine;

public class ScoreScript : MonoBehaviour {
}
