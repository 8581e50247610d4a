// Stand-in for the image-effects package (UnityStandardAssets.ImageEffects): camera effects as plain components holding the fields the scripts set; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Vortex : MonoBehaviour
	{
		public float angle;
	}

	public class Fisheye : MonoBehaviour
	{
		public float strengthX;
		public float strengthY;
	}

	public class MotionBlur : MonoBehaviour
	{
		public float blurAmount;
	}

	// blurIterations is a float: the callers assign floats to it.
	public class BlurOptimized : MonoBehaviour
	{
		public float blurSize;
		public float blurIterations;
	}

	public class BloomOptimized : MonoBehaviour
	{
	}
}
