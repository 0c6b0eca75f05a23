/*
 * Fades one material's color between two colors over time. The constructor picks the material and
 * sets it to startColor. DoTheFading is a coroutine that moves the color one step each frame until
 * the fade completes.
 */
using UnityEngine;
using System.Collections;

public class LerpMaterialColor : LightComponentBase {
    private Material material;
    private Color startColor;
    private Color endColor;
    public LerpMaterialColor(Transform tran, bool useSharedMaterial, Color startColor, Color endColor, Transform lerpTransform)
        : base(tran) {
        this.startColor = startColor;
        this.endColor = endColor;
        // rend is only used when lerpTransform is null.
        Renderer rend = this.myTransform.GetComponentInChildren<Renderer>();
        if (lerpTransform != null) {
            material = lerpTransform.renderer.material;
        } else {
            // sharedMaterial changes the color for every renderer using that material, while
            // material gives this renderer its own instance.
            if (useSharedMaterial) {
                material = rend.sharedMaterial;
            } else {
                material = rend.material;
            }
        }
        material.color = startColor;
    }
    public IEnumerator DoTheFading(float lerpTime, bool backwards) {
        float currentLerpValue = 0;
        while (currentLerpValue < 1) {
            // Example: lerpTime 2 at 0.02 seconds per frame adds 0.01 per frame, about 100 frames;
            // the last step can pass 1, which Color.Lerp clamps.
            currentLerpValue += (1 / lerpTime) * Time.deltaTime;
            if (!backwards) {
                material.color = Color.Lerp(startColor, endColor, currentLerpValue);
            } else {
                material.color = Color.Lerp(endColor, startColor, currentLerpValue);
            }
            yield return null;
        }
    }
    public void ResetColor(bool toEndColor = false) {
        if (toEndColor) {
            this.material.color = this.endColor;
        } else {
            this.material.color = this.startColor;
        }
    }
    public Color GetCurrentColor() {
        return this.material.color;
    }
}
