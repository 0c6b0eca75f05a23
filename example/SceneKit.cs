// Small helpers for placing scene objects as the Unity editor would: an object, its components and their
// inspector values. Used by the scene builders (MenuScenes, GameScenes).
using IxneTro;
using UnityEngine;

namespace Example;

public static class SceneKit
{
    /// <summary>A new object at a world position, under a parent if given.</summary>
    public static GameObject Obj(string name, Vector3 position, Transform parent = null, string tag = null)
    {
        GameObject go = new(name);
        if (tag != null) go.tag = tag;
        go.transform.position = position;
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    /// <summary>An orthographic camera (tag "MainCamera" for Camera.main).</summary>
    public static Camera Camera(string name, Vector3 position, float orthographicSize, string tag = "MainCamera")
    {
        Camera camera = Obj(name, position, null, tag).AddComponent<Camera>();
        camera.orthographicSize = orthographicSize;
        camera.backgroundColor = Color.black;
        return camera;
    }

    /// <summary>A MeshFilter with a blank mesh of the given box and a MeshRenderer with the material.</summary>
    public static MeshRenderer Mesh(GameObject go, Bounds box, Material material)
    {
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = go.name, bounds = box };
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = material;
        return renderer;
    }

    /// <summary>A child (named "Animator" by default, as LightAnimationComponent looks it up) with a MeshFilter,
    /// a MeshRenderer and a MeshAnimator showing the first frame of <paramref name="animation"/>.</summary>
    public static MeshAnimator Animator(GameObject owner, MeshAnimationAsset animation, Material material,
        string name = "Animator")
    {
        GameObject child = Obj(name, owner.transform.position, owner.transform);
        child.AddComponent<MeshFilter>();
        child.AddComponent<MeshRenderer>().sharedMaterial = material;
        MeshAnimator animator = child.AddComponent<MeshAnimator>();
        animator.Animation = animation;
        return animator;
    }

    /// <summary>A child "MatchingAnimator&lt;Light|Face&gt;" that plays the main animation's "_Light"/"_Face" match.</summary>
    public static MatchingMeshAnimator Matching(GameObject owner, string end, Material material)
    {
        MeshAnimator animator = Animator(owner, null, material, "MatchingAnimator" + end.TrimStart('_'));
        MatchingMeshAnimator matching = animator.gameObject.AddComponent<MatchingMeshAnimator>();
        matching.animationNameEnd = end;
        return matching;
    }

    /// <summary>A named box area, given by its bottom-left corner and size relative to the object.</summary>
    public static CBArea Box(GameObject go, string areaName, Vector2 bottomLeft, Vector2 size)
    {
        CBArea area = go.AddComponent<CBArea>();
        area.areaName = areaName;
        area.TestType = CBArea.AreaTestType.Box;
        area.boxTestRect = new Exts.Rectangle(bottomLeft, size);
        return area;
    }

    public static AudioSource Audio(GameObject go, AudioClip clip, bool loop = false)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        return source;
    }
}
