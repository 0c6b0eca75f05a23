/*
 * Fades a button's material alpha in and out in response to two messenger events. After a
 * completed press, it opens an external page once the parental lock check succeeds. A press
 * animates only while the button is faded in and the parental lock is hidden. A stored preference
 * can suppress both fades, which leaves the button invisible and inactive; it is reread on Awake
 * and on each pause event.
 */
using UnityEngine;
using System.Collections;

public class ForParentsButtonContainer : ButtonContainer
{
	private bool isActive = false;
	private bool shouldForParents = true;
	
	private Renderer rend;
	
	private void Awake()
	{
		this.rend = this.GetComponentInChildren<Renderer>();
		
		if (this.rend) {
			// The button starts transparent. Setting the value on sharedMaterial changes the
			// shared material asset, so every renderer using it fades as well.
			rend.sharedMaterial.SetFloat("_Alpha", 0);
		}
		
		PreAnimationDelegate = new StartButtonContainerDelegate(PreAnim);
		
		UpdateShouldForParents();
	}
	
	private void UpdateShouldForParents()
	{
		// A missing key defaults to 1, so the feature stays enabled unless another value is
		// stored.
		shouldForParents = PlayerPrefs.GetInt("for_parents_enabled", 1) == 1 ? true : false;
	}
	
	private bool PreAnim()
	{
		// Returning true lets the press animation run; returning false blocks it.
		if (ParentalLock.visible) {
			return false;
		}
		
		if (isActive) {
			return true;
		}
		
		return false;
	}
	
	protected override bool PostAnimation()
	{
		ParentalLock.Show(delegate(bool success) {
			if(success) {
				AndroidBrowser.OpenURL("http://apps.studio.example/for-parents-android/");
			}
		});
		
		touchInputParser.touchBusy = false;
		
		return true;
	}
	
	private static ParentalLock.ParentalLockDelegate hi;
	
	private void OnEnable()
	{
		PauseHandler.PauseEventCallback += UpdateShouldForParents;
		
		Messenger.AddListener("For Parents Fade In", FadeIn);
		Messenger.AddListener("For Parents Fade Out", FadeOut);
	}
	
	private void OnDisable()
	{
		PauseHandler.PauseEventCallback -= UpdateShouldForParents;
		
		RemoveListener("For Parents Fade In", FadeIn);
		RemoveListener("For Parents Fade Out", FadeOut);
	}
	
	private void FadeIn()
	{
		if (!shouldForParents) {
			return;
		}
		
		StartCoroutine(FadeInCoroutine());
	}

	IEnumerator FadeInCoroutine ()
	{
		float currentLerpValue = 0.0f;
		float startTime = Time.time;
		float moveTime = 1.0f;
		
		// The button is marked active as soon as the fade begins, so it accepts presses while
		// still fading in.
		isActive = true;
		
		while (currentLerpValue < 1.0f) {
			float elapsedTime = Time.time - startTime;
			
			currentLerpValue = (float) Cubic.EaseOut(elapsedTime, 0.0, 1.0, moveTime);
			
			rend.sharedMaterial.SetFloat("_Alpha", currentLerpValue);
			
			yield return null;
		}
	}
	
	private void FadeOut()
	{
		if (!shouldForParents) {
			return;
		}
		
		StartCoroutine(FadeOutCoroutine());
	}
	
	IEnumerator FadeOutCoroutine ()
	{
		float currentLerpValue = 1.0f;
		float startTime = Time.time;
		float moveTime = 1.0f;
		
		// The button is cleared before the fade runs, so presses stop as soon as fading out
		// starts.
		isActive = false;
		
		while (currentLerpValue > 0.0f) {
			float elapsedTime = Time.time - startTime;
			
			currentLerpValue = (float) Cubic.EaseOut(elapsedTime, 1.0, -1.0, moveTime);
			
			rend.sharedMaterial.SetFloat("_Alpha", currentLerpValue);
			
			yield return null;
		}
	}
}
