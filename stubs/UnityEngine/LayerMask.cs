// Stand-in for the Unity engine (UnityEngine.LayerMask): a 32-bit layer mask, converted implicitly to and from int.
namespace UnityEngine
{
	public struct LayerMask
	{
		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m; m.mask = i; return m; }

		public override string ToString() { return mask.ToString(); }
	}
}
