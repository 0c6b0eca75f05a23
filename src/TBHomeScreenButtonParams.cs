using UnityEngine;

/// <summary>
/// The home screen button configuration as the service sent it, plus the downloaded texture.
/// </summary>
public class TBHomeScreenButtonParams
{
	// Viewport position of the button object.
	public float originX;
	public float originY;

	// Pixel rect of the texture, relative to that position.
	public float textureX;
	public float textureY;
	public float textureWidth;
	public float textureHeight;

	public string targetURL;
	public string targetName;
	public string browserType;
	public string animationType;

	public bool showParentalLock;

	public Texture2D texture;
}
