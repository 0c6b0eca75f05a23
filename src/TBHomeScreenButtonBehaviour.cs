using UnityEngine;

/// <summary>
/// Sits on the "HomeScreenButtonObject" beside its GUITexture. Shows and hides the texture, and a
/// tap inside TargetRect opens TargetURL, behind the parental lock when ShowParentalLock is set.
/// </summary>
public class TBHomeScreenButtonBehaviour : MonoBehaviour
{
	private string targetURL;
	private string targetName;
	private string browserType;
	private string animationType;
	private bool showParentalLock;
	private Rect targetRect;

	public string TargetURL {
		set {targetURL = value;}
	}

	public string TargetName {
		set {targetName = value;}
	}

	public string BrowserType {
		set {browserType = value;}
	}

	public string AnimationType {
		set {animationType = value;}
	}

	public bool ShowParentalLock {
		set {showParentalLock = value;}
	}

	/// <summary>
	/// Pixel rect of the button, relative to the object's viewport position (the GUITexture's
	/// pixelInset).
	/// </summary>
	public Rect TargetRect {
		get {return targetRect;}
		set {targetRect = value;}
	}

	public void ShowButton()
	{
		gameObject.guiTexture.enabled = true;
		Texture texture = gameObject.guiTexture.texture;
		Debug.Log("TBHomeScreenButton: shown at " + TargetRect + " with a " + (texture != null ? texture.width + "x" + texture.height : "missing") + " image, opens " + targetName + " " + targetURL + (showParentalLock ? " behind the parental lock" : ""));
	}

	public void HideButton()
	{
		gameObject.guiTexture.enabled = false;
		Debug.Log("TBHomeScreenButton: hidden");
	}

	void Update()
	{
		if(!gameObject.guiTexture.enabled || ParentalLock.visible)
		{
			return;
		}

		// Touches on the device, the mouse elsewhere (as VirtualTouch reads them).
		if(Input.touchCount > 0)
		{
			Touch[] touches = Input.touches;

			for(int i = 0; i < touches.Length; ++i)
			{
				if(touches[i].phase == TouchPhase.Began && IsInside(touches[i].position))
				{
					Tapped();
					return;
				}
			}
		}
		else if(Input.GetMouseButtonDown(0) && IsInside(Input.mousePosition))
		{
			Tapped();
		}
	}

	/// <summary>
	/// Screen pixels, origin bottom left, as a GUITexture lies on screen.
	/// </summary>
	private bool IsInside(Vector2 screenPoint)
	{
		float left = transform.position.x * Screen.width + targetRect.x;
		float bottom = transform.position.y * Screen.height + targetRect.y;

		return screenPoint.x >= left && screenPoint.x <= left + targetRect.width
			&& screenPoint.y >= bottom && screenPoint.y <= bottom + targetRect.height;
	}

	private void Tapped()
	{
		if(showParentalLock)
		{
			ParentalLock.Show(delegate(bool success) {
				if(success) {
					OpenTarget();
				}
			});
		}
		else
		{
			OpenTarget();
		}
	}

	private void OpenTarget()
	{
		Debug.Log("TBHomeScreenButton: opening " + targetName + " (" + browserType + ")");
		AndroidBrowser.OpenURL(targetURL);
	}
}
