/*
 * Base for the light components: it holds the Transform they act on, which is null when built with
 * the parameterless constructor.
 */
using UnityEngine;


public class LightComponentBase {
    public Transform myTransform;
    public LightComponentBase(Transform transform) {
        myTransform = transform;
    }
    public LightComponentBase()
        : this(null) {
    }
}
