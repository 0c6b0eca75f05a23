/// <summary>
/// Turns off a batch of renderers, skipping any whose tag equals ignoreTag; the one-argument
/// constructor leaves ignoreTag null, so every renderer with a non-null tag is hidden.
/// </summary>
public class DisableRenderers : LightComponentBase {
    private string ignoreTag;
    public DisableRenderers(UnityEngine.Transform myTransform, string ignoreTag)
        : base(myTransform) {
        this.ignoreTag = ignoreTag;
    }
    public DisableRenderers(UnityEngine.Transform myTransform)
        : this(myTransform, null) {
    }
    public void Hide(UnityEngine.Renderer[] renderers) {
        foreach (UnityEngine.Renderer renderer in renderers) {
            if (renderer.tag != this.ignoreTag) {
                renderer.enabled = false;
            }
        }
    }
}
