/*
 * Holds one DemoData value with three floats x, y, z and a name.
 */
using UnityEngine;

public class UserData
{
	public struct DemoData
	{
		public float x;
		public float y;
		public float z;
		public string name;
	}
	public DemoData _iUser;
}
