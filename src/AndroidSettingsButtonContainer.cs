/*
 * Fades a parents' settings button in and out on messenger events and, when it is tapped while
 * visible, shows the parental lock before opening the Android settings screen. Awake registers two
 * toggle settings and starts the button transparent. The fade coroutines set isActive, which the
 * pre-animation check reads so that a tap counts only after a fade-in and only while the lock is
 * not already showing.
 */
using UnityEngine;
using System.Collections;

public class AndroidSettingsButtonContainer : ButtonContainer
{
	bool isActive = false;
	private Renderer rend;

	private void Awake()
	{
		AndroidSettings.RegisterSetting(new AndroidSettings.ToggleSetting("music_enabled", true));
		AndroidSettings.RegisterSetting(new AndroidSettings.ToggleSetting("for_parents_enabled", true));

		rend = this.GetComponentInChildren<Renderer>();
		// This changes the shared material, so every renderer using that material also becomes
		// transparent.
		if(rend)
			rend.sharedMaterial.SetFloat("_Alpha", 0.0f);
		PreAnimationDelegate	=	delegate
		{

			if(ParentalLock.visible)
				return false;

			if(isActive)
				return true;

			return false;
		};
	}

	protected override bool PostAnimation()
	{
		// Settings open only if the lock callback reports success, and touchBusy is released right
		// away rather than when the lock closes.
		ParentalLock.Show((success) => {			if(success)				AndroidSettings.ShowSettings();		});
		touchInputParser.touchBusy	=	false;
		return true;
	}

	private void OnEnable()
	{
		Messenger.AddListener("For Parents Fade In", FadeIn);
		Messenger.AddListener("For Parents Fade Out", FadeOut);
	}

	private void OnDisable()
	{
		RemoveListener("For Parents Fade In", FadeIn);
		RemoveListener("For Parents Fade Out", FadeOut);
	}

	private void FadeIn()
	{
		StartCoroutine(FadeInCoroutine());
	}

	private IEnumerator FadeInCoroutine()
	{
		float currentLerpValue = 0.0f;
		float startTime= Time.time;
		float moveTime = 1.0f;
		isActive = true;

		while( currentLerpValue < 1.0f )
		{
			float elapsedTime = Time.time - startTime;
			// The curve starts at 0 and changes by 1 over one second, so the loop ends once the
			// eased value reaches 1.
			currentLerpValue = (float)Cubic.EaseOut(elapsedTime, 0d, 1d, moveTime);

			rend.sharedMaterial.SetFloat("_Alpha", currentLerpValue);

			yield return null;
		}

	}

	private void FadeOut()
	{
		StartCoroutine(FadeOutCoroutine());
	}

	private IEnumerator FadeOutCoroutine()
	{
		float currentLerpValue = 1.0f;
		float startTime= Time.time;
		float moveTime = 1.0f;
		isActive = false;


		while( currentLerpValue > 0.0f )
		{
			float elapsedTime = Time.time - startTime;
			// A start of 1 and a change of -1 run the same curve down to 0.
			currentLerpValue = (float)Cubic.EaseOut(elapsedTime, 1d, -1d, moveTime);

			rend.sharedMaterial.SetFloat("_Alpha", currentLerpValue);

			yield return null;
		}
	}
}
