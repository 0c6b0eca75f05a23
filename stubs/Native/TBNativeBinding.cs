// Stand-in for the phone's native views plugin (TBNativeBinding: the cross-promotion "news" overlay with its
// home button, and the white cover screen shown when the app goes to the background). A device stand-in:
// each call is recorded with UnityEngine.EngineHost.Record.
using UnityEngine;

public static class TBNativeBinding
{
    public enum ButtonColor { Pink }

    static ButtonColor? loadedColor;   // null until the views are loaded
    static bool newsShowing;

    public static void LoadViewsWithHomeButtonColor(ButtonColor color)
    {
        loadedColor = color;
        EngineHost.Record("TBNativeBinding.LoadViewsWithHomeButtonColor(" + color + ")");
    }

    public static void ShowTelvelixNews()
    {
        newsShowing = true;
        EngineHost.Record("TBNativeBinding.ShowTelvelixNews: news overlay shown, home button " +
            (loadedColor.HasValue ? loadedColor.Value.ToString() : "(views not loaded)"));
    }

    public static void HideTelvelixNews()
    {
        EngineHost.Record("TBNativeBinding.HideTelvelixNews: news overlay hidden" + (newsShowing ? "" : " (was not showing)"));
        newsShowing = false;
    }

    /// <summary>Covers the app with a white view, then the native side answers with
    /// UnitySendMessage("PauseHandler", "DidShowWhiteScreen", "").</summary>
    public static void ShowWhiteScreen()
    {
        EngineHost.Record("TBNativeBinding.ShowWhiteScreen");
        GameObject target = GameObject.Find("PauseHandler");
        if (target == null)
            Debug.LogWarning("TBNativeBinding: no object named PauseHandler for DidShowWhiteScreen");
        else
            target.SendMessage("DidShowWhiteScreen", "");
    }
}
