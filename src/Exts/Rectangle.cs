namespace Exts
{
	using System;

	/// <summary>
	/// Axis-aligned box given by its bottom-left corner and size. A negative size contains no
	/// point.
	/// </summary>
	[Serializable]
	public class Rectangle
	{	
		public UnityEngine.Vector2 blPos;
		public UnityEngine.Vector2 size;

		/// <summary>
		/// Initializes a new instance of the <see cref="Exts.Rectangle"/> class.
		/// </summary>
		/// <param name="blPos">Blpos.</param>
		/// <param name="size">Size.</param>
		public Rectangle( UnityEngine.Vector2 blPos, UnityEngine.Vector2 size )
		{
			this.blPos = blPos;
			this.size = size;
		}

		/// <summary>
		/// Gets the center.
		/// </summary>
		/// <value>The center.</value>
		public UnityEngine.Vector2 center
		{
			get
			{
				return blPos + (size * 0.5f);
			}
		}
		
		/// <summary>
		/// Contains the specified pos.
		/// </summary>
		/// <param name="pos">Position.</param>
		public bool Contains(UnityEngine.Vector2 pos)
		{
			// Edges are inclusive: blPos (0,0) with size (2,1) contains (2,1) but not (2.1,0).
			if(pos.x > blPos.x + size.x || pos.y > blPos.y + size.y || pos.x < blPos.x || pos.y < blPos.y)
			{
				return false;
			}
			
			return true;
		}
	}
}
