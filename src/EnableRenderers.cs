/// <summary>
/// Turns on each disabled renderer it is given and reports whether any had to be switched on, so a
/// caller can tell whether anything newly appeared; the message strings are only stored.
/// </summary>
public class EnableRenderers : LightComponentBase {
    public string messageOnEnabledRenderer;
    public string messageToListenFor;
    public EnableRenderers()
        : base() {
    }
    public bool Show(UnityEngine.Renderer[] renderers) {
        bool anyToShow = false;
        foreach (UnityEngine.Renderer renderer in renderers) {
            if (!renderer.enabled) {
                renderer.enabled = true;
                anyToShow = true;
            }
        }
        return anyToShow;
    }
}
