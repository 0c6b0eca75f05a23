/*
 * Plays this object's audio once at Start unless the music_enabled preference is not 1; the
 * preference is not read again afterward.
 */
using UnityEngine;

public class RegularMusicContainer : Container
{
    private bool shouldMusic = true;

    private void Start()
    {
        this.UpdateShouldMusic();
        if (!this.shouldMusic)
        {
            return;
        }
        base.audio.Play();
    }

    private void UpdateShouldMusic()
    {
        this.shouldMusic = (PlayerPrefs.GetInt("music_enabled", 1) == 1);
    }
}
