// The mesh-animation library (src/IxneTro) through its own classes on the engine stand-in, as
// example/MeshLibraryExample.cs uses it.
using System.Collections.Generic;
using System.Linq;
using Example;
using IxneTro;
using UnityEngine;
using Xunit;

public class MeshLibraryTests
{
    /// <summary>
    /// Walk lasts 0.8 s over 4 frames, so a frame comes every 0.2 s. By 1 s every frame has been
    /// heard once and the animator stops on frame 3, because Loop 0 does not wrap.
    /// </summary>
    [Fact]
    public void AnimatorStepsAFrameEveryIntervalScaledBySpeedAndLoopsAsAsked()
    {
        EngineHost.Reset();
        GameObject walker = new("Walker");
        walker.AddComponent<MeshFilter>();
        MeshAnimator animator = walker.AddComponent<MeshAnimator>();
        MeshLibraryExample.Listener listener = walker.AddComponent<MeshLibraryExample.Listener>();
        animator.Animation = Art.Anim("Walk", 0.8f, 4);   // a frame every 0.2 s

        animator.Play();
        Player.Wait(0.5f);
        Assert.Equal(2, animator.Frame);
        Player.Wait(0.5f);   // Loop 0: stops on the last frame
        Assert.False(animator.IsPlaying);
        Assert.Equal("Play@0 1 2 3 Stop@3", string.Join(" ", listener.Heard));

        animator.Stop(1);   // after the end too, Play goes on from the frame stopped at
        animator.Play();
        // From frame 1, 0.25 s holds one 0.2 s step, so the animator is on frame 2.
        Player.Wait(0.25f);
        Assert.Equal(2, animator.Frame);

        animator.Stop();
        animator.Loop = -1;
        animator.Play(2f);   // a frame every 0.1 s
        // At double speed, 0.35 s holds three 0.1 s steps from frame 2, and Loop -1 wraps past the
        // end and keeps playing.
        Player.Wait(0.35f);
        Assert.True(animator.IsPlaying);
        Assert.Equal(1, animator.Frame);   // 3 0 1
        // The current frame's mesh is written into the object's MeshFilter.
        Assert.Same(animator.Animation.Meshes[1].Mesh, walker.GetComponent<MeshFilter>().sharedMesh);
    }

    [Fact]
    public void LoaderRunsOneLoadAFrameHighestPriorityFirst()
    {
        EngineHost.Reset();
        string[] paths = { "Anims/Idle", "Anims/Run", "Anims/Boo" };
        foreach (string path in paths) Art.Put(path, Art.Anim(path, 1f, 4));
        MeshLoader loader = MeshLoader.Instance;
        MeshLoadOperation[] operations = { loader.Load(paths[0], 0), loader.Load(paths[1], 1), loader.Load(paths[2], 2) };
        // Asking again for a path already queued returns the same operation, not a second one.
        Assert.Same(operations[0], loader.Load(paths[0], 5));

        List<string> done = new();
        for (int frame = 0; frame < 6; frame++)
        {
            EngineHost.Step(EngineHost.FrameTime);
            Assert.True(operations.Count(o => o.State == MeshLoadOperationState.Running) <= 1);
            foreach (MeshLoadOperation o in operations)
                if (o.State == MeshLoadOperationState.Done && !done.Contains(o.AssetPath)) done.Add(o.AssetPath);
        }
        // Idle finishes first, which ranks it by the 5 it was asked again with, above Boo at 2 and
        // Run at 1.
        Assert.Equal(new[] { "Anims/Idle", "Anims/Boo", "Anims/Run" }, done);
        // Art.Anim named each asset after its path.
        Assert.All(operations, o => Assert.Equal(o.AssetPath, o.Asset.name));
    }
}
