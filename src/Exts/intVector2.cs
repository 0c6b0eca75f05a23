/*
 * Integer 2D point that converts implicitly to Unity's Vector2 and back; the reverse conversion
 * rounds each component, so (1.6, 2.4) becomes (2, 2).
 */
namespace Exts
{
	using System;

	[Serializable]
	public class intVector2
	{
		public int x;
		public int y;

		public intVector2( int x, int y )
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator UnityEngine.Vector2(intVector2 sv2)
		{
			return new UnityEngine.Vector2(sv2.x, sv2.y);
		}
		
		public static implicit operator intVector2(UnityEngine.Vector2 v)
		{
			return new intVector2( UnityEngine.Mathf.RoundToInt(v.x), UnityEngine.Mathf.RoundToInt(v.y));
		}
	}
}
