/*
 * After the button's animation, clears static game state, sets the start room and loads
 * levelToLoad behind a fade to black. LoadLevel only starts a coroutine, so wasReset is set before
 * the level actually loads.
 */
using System.Collections;
using UnityEngine;

public class ResetButtonContainer : ButtonContainer
{
    public string levelToLoad;

    public string startRoom;

    public bool resetButton;

    protected override bool PostAnimation()
    {
        RoomsHandler.Reset();
        RoomsHandler.StartRoom = this.startRoom;
        VictimMetaData.currentVictim = string.Empty;
        DepthHandler.ClearAllDepthHandlers();
        RoomsHandler.sessionEnding = false;
        GhostContainer.instance = null;
        this.LoadLevel();
        if (this.resetButton)
        {
            RoomsHandler.wasReset = true;
        }
        return true;
    }

    private void LoadLevel()
    {
        Messenger.Broadcast<float>("FadeToBlack", 1f);
        // Waits 1.1 seconds, a little longer than the 1 passed with FadeToBlack.
        base.StartCoroutine(this.LoadLevelCoroutine(1.1f));
    }

    private IEnumerator LoadLevelCoroutine(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Application.LoadLevel(this.levelToLoad);
        yield break;
    }
}
