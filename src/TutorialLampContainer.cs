/*
 * On the first touch release, sets the current room's base light level to 2 and applies it,
 * unsubscribes so later releases do nothing, and broadcasts AtticLampTurnedOn.
 */
using UnityEngine;

public class TutorialLampContainer : Container
{
    private TouchInputParser touchInputParser;

    private void Start()
    {
        myTransform = GetComponent<Transform>();
        touchInputParser = GetComponent<TouchInputParser>();
        touchInputParser.OnRelease += OnRelease;
    }

    void OnRelease(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        RoomsHandler.GetCurrentRoom().OverrideBaseLightLevel(2);
        RoomsHandler.GetCurrentRoom().SetToBaseLightLevel();
        touchInputParser.OnRelease -= OnRelease;
        Messenger.Broadcast("AtticLampTurnedOn");
    }
}
