/*
 * Fades music in and out when "Music Start" and "Music Stop" messages arrive, each carrying a fade
 * time in seconds. Both are ignored when the music_enabled preference is not 1; the preference is
 * re-read at Start and on every pause event. Each handler stops every coroutine first, so only one
 * fade runs, and a fade that ends at volume zero stops the source.
 */
using System.Collections;
using UnityEngine;

public class MenuMusicContainer : Container
{
    private bool shouldMusic = true;

    private void Start()
    {
        this.UpdateShouldMusic();
    }

    private void OnEnable()
    {
        PauseHandler.PauseEventCallback += new PauseHandler.PauseEvent(this.UpdateShouldMusic);
        Messenger.AddListener<float>("Music Start", new Callback<float>(this.StartMusic));
        Messenger.AddListener<float>("Music Stop", new Callback<float>(this.StopMusic));
    }

    private void OnDisable()
    {
        PauseHandler.PauseEventCallback -= new PauseHandler.PauseEvent(this.UpdateShouldMusic);
        this.RemoveListener<float>("Music Start", new Callback<float>(this.StartMusic));
        this.RemoveListener<float>("Music Stop", new Callback<float>(this.StopMusic));
    }

    private void UpdateShouldMusic()
    {
        // A missing key counts as enabled.
        this.shouldMusic = (PlayerPrefs.GetInt("music_enabled", 1) == 1);
    }

    private void StartMusic(float fadeTime)
    {
        if (!this.shouldMusic)
        {
            return;
        }
        base.StopAllCoroutines();
        // A silent source starts from volume zero; one that is already playing fades from its
        // current volume.
        if (!base.audio.isPlaying)
        {
            base.audio.volume = 0f;
            base.audio.Play();
        }
        base.StartCoroutine(this.FadeMusic(fadeTime, 1f));
    }

    private void StopMusic(float fadeTime)
    {
        if (!this.shouldMusic)
        {
            return;
        }
        base.StopAllCoroutines();
        if (!base.audio.isPlaying)
        {
            return;
        }
        base.StartCoroutine(this.FadeMusic(fadeTime, 0f));
    }

    private IEnumerator FadeMusic(float fadeTime, float fadeToValue)
    {
        float startVolume = base.audio.volume;
        float currentLerpValue = 0f;
        float startTime = Time.time;
        // Progress comes from Cubic.EaseOut over fadeTime seconds of Time.time and is clamped to
        // 1, so the loop ends on the exact target volume.
        while (currentLerpValue < 1f)
        {
            float elapsedTime = Time.time - startTime;
            currentLerpValue = (float)Cubic.EaseOut(elapsedTime, 0.0, 1.0, fadeTime);
            currentLerpValue = Mathf.Min(1f, currentLerpValue);
            base.audio.volume = Mathf.Lerp(startVolume, fadeToValue, currentLerpValue);
            yield return null;
        }
        if (base.audio.volume == 0f)
        {
            base.audio.Stop();
        }
        yield break;
    }
}
