namespace Exts
{
	using System;

	/// <summary>
	/// Caches the squared radius so Contains needs no square root.
	/// </summary>
	[Serializable]
	public class Circle
	{
		public UnityEngine.Vector2 center;
		public float radius;
		/// <summary>
		/// Only the constructor sets this, so assigning radius directly leaves it stale.
		/// </summary>
		public float radiusSquared;

		/// <summary>
		/// Initializes a new instance of the <see cref="Exts.Circle"/> class.
		/// </summary>
		/// <param name="center">Center.</param>
		/// <param name="radius">Radius.</param>
		public Circle(UnityEngine.Vector2 center, float radius)
		{
			this.center = center;
			this.radius = radius;
			this.radiusSquared = radius * radius;
		}
		
		/// <summary>
		/// Contains the specified pos.
		/// </summary>
		/// <param name="pos">Position.</param>
		public bool Contains(UnityEngine.Vector2 pos)
		{
			float distSqr = (pos - center).sqrMagnitude;
			
			// Points exactly on the edge count as inside.
			if(distSqr <= radiusSquared)
			{
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Gets the squared distance to the center.
		/// </summary>
		/// <returns>The squared distance to the center.</returns>
		/// <param name="pos">Position.</param>
		public float GetDistSqr(UnityEngine.Vector2 pos)
		{
			return (pos - center).sqrMagnitude;
		}
	}
}
