/*
 * A start button that goes ahead only when the parental lock is hidden and victim load data
 * exists. After its press animation it fades to black and stops the music over one second, then
 * loads LevelToLoad. Escape quits the app unless the lock is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StartButtonContainer : ButtonContainer
{
    public string LevelToLoad = "Base";

    private void LoadLevel()
    {
        StartCoroutine(LoadLevelCoroutine(1));
    }

    IEnumerator LoadLevelCoroutine(float waitTime)
    {
        yield return new WaitForSeconds(0.75f);

        // With waitTime 1, the level loads 0.75 + 1 + 0.1 = 1.85 seconds after the press animation
        // ends.
        Messenger.Broadcast<float>("FadeToBlack", waitTime);
        Messenger.Broadcast<float>("Music Stop", waitTime);

        yield return new WaitForSeconds(waitTime + 0.1f); //the "+.1" is to be safe
        Application.LoadLevel(LevelToLoad);
    }

    override protected bool PostAnimation()
    {   
        LoadLevel();
        return true;
    }

    private void Awake()
    {
        PreAnimationDelegate = PreAnim;

        // Loads the shared victim metadata once; later buttons reuse the static instance.
        if (VictimMetaData.vmdInstance == null)
        {
            VictimMetaData.vmdInstance = Resources.Load<VictimMetaData>("Victims");
        }

        if (VictimMetaData.vmdInstance == null)
        {
            Debug.Log("Unable to load Victim Meta Data");
            return;
        }
      
    }

    /// <summary>
    /// Broadcasts StartButtonPressed and returns true only when no lock is shown and the victims
    /// dictionary has entries.
    /// </summary>
    bool PreAnim()
    {
        if (ParentalLock.visible)
        {
            return false;
        }
        
        Dictionary<string, string> victimsLoadDict = DecompressionHandler.GetVictimsLoadDict();
        if (victimsLoadDict == null || victimsLoadDict.Count == 0)
        {
            return false;
        }

        Messenger.Broadcast("StartButtonPressed");
        return true;
    }

    void Update()
    {
        if (ParentalLock.visible)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
