// Stand-in for the Unity engine's 2D physics: the enums of Rigidbody2D and its forces.
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	[Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2,
		FreezeRotation = 4,
		FreezePosition = FreezePositionX | FreezePositionY,
		FreezeAll = FreezePosition | FreezeRotation
	}

	public enum CollisionDetectionMode2D { Discrete = 0, Continuous = 1 }

	public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

	public enum ForceMode2D { Force = 0, Impulse = 1 }
}
