/// <summary>
/// Decides whether a renderer counts as visible: it must be enabled and, when a DepthHandler was
/// given, that handler must not report its position as behind another. The message strings and
/// delegates are only held for callers.
/// </summary>
public class DetermineVisible : LightComponentBase {
    public DetermineVisible.DetermineInVisible OnVisible;
    public DetermineVisible.DetermineInVisible OnHidden;
    public string onVisibleMessage;
    public string onHiddenMessage;
    public string messageToListenFor;
    private DepthHandler depthHandler;
    public DetermineVisible(DepthHandler depthHandler)
        : base() {
        this.depthHandler = depthHandler;
    }
    public DetermineVisible()
        : this(null) {
    }
    public bool IsVisible(UnityEngine.Renderer renderer) {
        if (this.depthHandler == null) {
            return renderer.enabled;
        }
        return !this.depthHandler.IsOrigoBehindOther() && renderer.enabled;
    }
    public delegate void DetermineInVisible();
}
