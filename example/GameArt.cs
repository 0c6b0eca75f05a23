// Blank placeholder art that only the game scenes ("Base" and the rooms) use: the animations the room
// objects get in the inspector (lures, bowls, hiding spots, hatch, boo button, spider, snake, dog,
// lightning, hints), their materials and sounds. The ghost's and the victims' animations, loaded by name,
// are in Art.cs.
using System.Linq;
using IxneTro;
using UnityEngine;

namespace Example;

public static class GameArt
{
    /// <summary>A box for an object's frames, centred on its pivot or standing on it.</summary>
    public static Bounds Box(float width, float height, bool standing = false) =>
        new(new Vector3(0, standing ? height / 2 : 0, 0), new Vector3(width, height, 0));

    /// <summary>An inspector animation list of one object: the single animation "&lt;owner&gt;_&lt;kind&gt;".</summary>
    public static MeshAnimationAsset[] Anims(string owner, string kind, float duration, Bounds box) =>
        [Anim(owner, kind, duration, box)];

    public static MeshAnimationAsset Anim(string owner, string kind, float duration, Bounds box) =>
        Art.Anim(owner + "_" + kind, duration, 8, box);

    /// <summary>Every renderer has a material: the light camera swaps their shaders each frame.</summary>
    public static Material Mat(string name) => Art.Mat(name);

    /// <summary>The material of a "_Light" layer: CRoom scales its _Intensity with the lighting effect.</summary>
    public static Material LightMat(string name)
    {
        Material light = Art.Mat(name, "Hidden/Light Flat Color");
        light.SetFloat("_Intensity", 1f);
        return light;
    }

    public static AudioClip Clip(string name, float length = 1f) => Art.Clip(name, length);

    public static AudioClip[] Clips(string name, int count, float length = 1f) =>
        Enumerable.Range(1, count).Select(i => Art.Clip(name + "_" + i, length)).ToArray();
}
