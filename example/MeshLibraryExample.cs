// The IxneTro mesh-animation library as a caller would use it, on the engine stand-in, printing what happens:
// a MeshAnimator playing blank frames (heard by a MeshAnimatorDelegate), a MeshSet, MeshLoader's queue, an asset's
// bounds, crop and collider points, and the component extensions.
// Usage: dotnet run --project example -- meshlib
using System.Collections.Generic;
using System.Linq;
using IxneTro;
using UnityEngine;

namespace Example;

/// <summary>
/// Runs four demonstrations in turn and prints each result with Debug.Log. PlayAnimator and PlaySet
/// build objects, drive them through the library's calls and destroy them at the end. LoadInOrder
/// first registers three assets with Art.Put, then queues loads on the shared MeshLoader.Instance.
/// AssetGeometry works only on ScriptableObject instances and needs no scene. Game time moves only
/// through Player.Wait and EngineHost.Step, so each printed state reflects the time passed since
/// the previous call.
/// </summary>
public static class MeshLibraryExample
{
    /// <summary>Hears the MeshAnimator on its object; the example prints what it heard.</summary>
    public class Listener : MeshAnimatorDelegate
    {
        /// <summary>
        /// Callbacks pile up here until Show clears the list, so each printed line holds only what
        /// was heard since the previous Show.
        /// </summary>
        public readonly List<string> Heard = new();
        public override void OnMeshAnimatorPlay(MeshAnimator animator) => Heard.Add("Play@" + animator.Frame);
        public override void OnMeshAnimatorFrame(MeshAnimator animator) => Heard.Add(animator.Frame.ToString());
        public override void OnMeshAnimatorStop(MeshAnimator animator) => Heard.Add("Stop@" + animator.Frame);
    }

    public static void Run()
    {
        PlayAnimator();
        PlaySet();
        LoadInOrder();
        AssetGeometry();
    }

    static void PlayAnimator()
    {
        Debug.Log("== MeshAnimator: 4 blank frames over 0.8 s");
        GameObject walker = new("Walker");
        walker.AddComponent<MeshFilter>();
        walker.AddComponent<MeshRenderer>();
        MeshAnimator animator = walker.AddComponent<MeshAnimator>();
        Listener listener = walker.AddComponent<Listener>();
        animator.Animation = Art.Anim("Walk", 0.8f, 4);
        Debug.Log("Interval " + animator.Animation.Interval + " s, " + animator.FrameCount + " frames");
        // Show reads the listener's log and then empties it, so each step of the script prints on
        // its own line.
        void Show(string what)
        {
            Debug.Log(what + ": frame " + animator.Frame + ", playing " + animator.IsPlaying + "; heard " + string.Join(" ", listener.Heard));
            listener.Heard.Clear();
        }

        animator.Loop = 0;
        animator.Play();
        Player.Wait(1.0f);
        Show("Loop 0, Play, 1 s");
        animator.Loop = -1;
        // The label expects speed 2 to give one frame every 0.1 s, which is about five frames in
        // 0.5 s, wrapping past frame 3 back to 0.
        animator.Play(2f);
        Player.Wait(0.5f);
        Show("Loop -1, Play(2), 0.5 s (a frame every 0.1 s, wrapping)");
        animator.Stop(1);
        Show("Stop(1)");
        animator.Play();
        Player.Wait(0.25f);
        Show("Play, 0.25 s");
        animator.Stop();
        // The jump is made while the animator is stopped, and the wait after it shows whether a
        // stopped animator advances on its own.
        animator.Jump(3);
        Player.Wait(0.5f);
        Show("Stop, Jump(3), 0.5 s");
        Object.Destroy(walker);
    }

    static void PlaySet()
    {
        Debug.Log("== MeshSet: Puppet with Body/Arm, Body/Leg, Head");
        GameObject puppet = new("Puppet");
        GameObject body = SceneKit.Obj("Body", Vector3.zero, puppet.transform);
        // Arm and Leg sit under Body, and Head sits directly under Puppet, so the set holds keys
        // with one path segment and with two.
        foreach ((string name, Transform parent) in new[] { ("Arm", body.transform), ("Leg", body.transform), ("Head", puppet.transform) })
        {
            GameObject part = SceneKit.Obj(name, Vector3.zero, parent);
            part.AddComponent<MeshFilter>();
            part.AddComponent<MeshRenderer>();
            part.AddComponent<MeshAnimator>().Animation = Art.Anim(name, 0.4f, 4);
        }
        // The set is added only after all three animated parts are already in the hierarchy under
        // Puppet.
        MeshSet set = puppet.AddComponent<MeshSet>();
        void Show(string what)
        {
            string state = "";
            // Each hands every element to the lambda, which appends to the captured string, so
            // state lists the elements in the order Each visits them.
            set.Each(e => state += "  " + e.Key + (e.Animator.gameObject.activeSelf ? " shown" : " hidden") + (e.Animator.IsPlaying ? " playing" : ""));
            Debug.Log(what + ":" + state + "; active " + (set.ActiveElement == null ? "none" : set.ActiveElement.Key));
        }
        Show("Awake");
        set.Play("Head");
        Show("Play(\"Head\")");
        set.Play("Body/Arm");
        Show("Play(\"Body/Arm\")");
        // No part is named Tail, so this line prints what the set does with a key it does not
        // hold.
        set.Play("Tail");
        Show("Play(\"Tail\")");

        // FindAnimator takes the same slash-separated path that Play used for the arm.
        MeshAnimator arm = set.FindAnimator("Body/Arm");
        Debug.Log("GetComponentInAncestors<MeshSet>() of the arm: " + arm.GetComponentInAncestors<MeshSet>().name
            + "; GetPathInHierarchy: " + arm.GetPathInHierarchy());
        Object.Destroy(puppet);
    }

    static void LoadInOrder()
    {
        Debug.Log("== MeshLoader: four loads, one a frame, highest priority first");
        // Only these three paths are registered, so the later load of Anims/Gone shows the outcome
        // for a path with no asset.
        foreach (string path in new[] { "Anims/Idle", "Anims/Run", "Anims/Boo" })
            Art.Put(path, Art.Anim(path, 1f, 4));
        MeshLoader loader = MeshLoader.Instance;
        MeshLoadOperation[] operations =
        {
            loader.Load("Anims/Idle", 0), loader.Load("Anims/Run", 1), loader.Load("Anims/Boo", 2), loader.Load("Anims/Gone", 1),
        };
        // The result is compared by reference with the first Idle operation, and its priority is
        // printed, to show how a repeated request for the same path is handled.
        MeshLoadOperation again = loader.Load("Anims/Idle", 5);
        Debug.Log("Load(\"Anims/Idle\", 5) again: same operation " + (again == operations[0]) + ", priority " + again.Priority);
        // Five frames are stepped for four queued loads, one more than the heading's
        // one-load-a-frame needs.
        for (int frame = 1; frame <= 5; frame++)
        {
            EngineHost.Step(EngineHost.FrameTime);
            Debug.Log("frame " + frame + ": " + string.Join(", ", operations.Select(o =>
                o.AssetPath + " " + o.State + (o.Asset != null ? " (" + o.Asset.name + ")" : ""))));
        }
    }

    static void AssetGeometry()
    {
        Debug.Log("== MeshAnimationAsset: bounds and crop from two MeshAssets, collider points");
        // Each frame gets only a Mesh with the given bounds, plus a content size and an anchor
        // point.
        MeshAsset Frame(Vector3 center, Vector3 size, Vector2 content, Vector2 anchor)
        {
            MeshAsset frame = ScriptableObject.CreateInstance<MeshAsset>();
            frame.Mesh = new Mesh { bounds = new Bounds(center, size) };
            frame.ContentSize = content;
            frame.AnchorPoint = anchor;
            return frame;
        }
        MeshAnimationAsset asset = ScriptableObject.CreateInstance<MeshAnimationAsset>();
        // From centre ± size/2, the first mesh spans (0,0,0) to (2,2,0) and the second spans
        // (-3,2,0) to (-1,4,0).
        asset.Meshes = new[]
        {
            Frame(new Vector3(1, 1, 0), new Vector3(2, 2, 0), new Vector2(100, 50), new Vector2(0.5f, 0.5f)),
            Frame(new Vector3(-2, 3, 0), new Vector3(2, 2, 0), new Vector2(40, 40), new Vector2(0, 0)),
        };
        asset.RecalculateBounds();
        asset.RecalculateCrop();
        Debug.Log("Bounds " + asset.Bounds.min + " to " + asset.Bounds.max + "; Crop " + asset.Crop.min + " to " + asset.Crop.max);

        // i runs from 0 to 9, giving (0,10), (1.4,9), (2.8,8) and so on up to (12.6,1).
        Vector2[] outline = Enumerable.Range(0, 10).Select(i => new Vector2(i * 1.4f, 10 - i)).ToArray();
        // With room for two outlines, valid indexes are 0 and 1, so the later
        // GetPolyColliderPoints(2) reads one past the last.
        asset.SetPolyColliderPointsSize(2);
        asset.SetPolyColliderPoints(0, outline, 3);
        // The input points are printed next to the read-back, so the effect of skip 3 and of the
        // whole-unit storage can be compared.
        Debug.Log("10 points set with skip 3: " + string.Join(" ", outline.Select(p => p.ToString())));
        Debug.Log("read back (whole units): " + string.Join(" ", asset.GetPolyColliderPoints(0).Select(p => p.ToString()))
            + "; GetPolyColliderPoints(2) of 2 outlines: " + (asset.GetPolyColliderPoints(2) == null ? "null" : "points"));
    }
}
