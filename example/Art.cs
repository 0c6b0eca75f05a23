// Blank placeholder art, registered under the names the scripts load (Resources.Load / LoadAsync), as the
// imported assets of a Unity project would be. Nothing is drawn: a frame is a mesh with a small bounds box.
using System.Collections.Generic;
using System.Linq;
using IxneTro;
using UnityEngine;

namespace Example;

public static class Art
{
    /// <summary>Victim frames stand on the ground (pivot at the feet); other frames are centred.</summary>
    public static readonly Bounds VictimBox = new(new Vector3(0, 0.75f, 0), new Vector3(1f, 1.5f, 0));
    public static readonly Bounds GhostBox = new(Vector3.zero, new Vector3(0.8f, 0.8f, 0));

    static readonly Dictionary<string, MeshAsset[]> framePools = new();

    /// <summary>A blank animation: <paramref name="frames"/> meshes of the given box over <paramref name="duration"/> seconds.</summary>
    public static MeshAnimationAsset Anim(string name, float duration, int frames = 8, Bounds? box = null)
    {
        MeshAnimationAsset anim = ScriptableObject.CreateInstance<MeshAnimationAsset>();
        anim.name = name;
        anim.Duration = duration;
        anim.Meshes = Frames(box ?? GhostBox).Take(frames).ToArray();
        anim.ContentSize = (Vector2)(box ?? GhostBox).size;
        anim.AnchorPoint = new Vector2(0.5f, 0.5f);
        anim.RecalculateBounds();
        anim.RecalculateCrop();
        return anim;
    }

    /// <summary>The frames are shared by every animation of the same box (blank art needs no more).</summary>
    static MeshAsset[] Frames(Bounds box)
    {
        string key = box.center + " " + box.size;
        if (framePools.TryGetValue(key, out MeshAsset[] pool)) return pool;
        pool = new MeshAsset[32];
        for (int i = 0; i < pool.Length; i++)
        {
            pool[i] = ScriptableObject.CreateInstance<MeshAsset>();
            pool[i].name = "blank frame " + i;
            pool[i].Mesh = new Mesh { name = "blank", bounds = box };
            pool[i].ContentSize = (Vector2)box.size;
            pool[i].AnchorPoint = new Vector2(0.5f, 0.5f);
        }
        return framePools[key] = pool;
    }

    public static AudioClip Clip(string name, float length) => new(name, length);

    public static Material Mat(string name, string shader = "Unlit/Transparent")
    {
        Material material = new(Shader.Find(shader)) { name = name };
        return material;
    }

    /// <summary>Registers an asset for Resources.Load under its path; the asset is named by the path.</summary>
    public static T Put<T>(string path, T asset) where T : Object
    {
        asset.name = path;
        EngineHost.RegisterAsset(path, asset);
        return asset;
    }

    /// <summary>An animation registered under its name.</summary>
    public static MeshAnimationAsset PutAnim(string name, float duration, int frames = 8, Bounds? box = null) =>
        Put(name, Anim(name, duration, frames, box));

    public static void Register()
    {
        framePools.Clear();
        VictimMetaData victims = Put("Victims", ScriptableObject.CreateInstance<VictimMetaData>());
        foreach (string lowMem in new[] { "", "_LowMem" })
        {
            RegisterGhostIntro(lowMem);
            RegisterGhost(lowMem);
            RegisterVictims(victims.victimNames, lowMem);
        }
    }

    /// <summary>"GhostIntro": the title ghost's intro, boo, flights (with at least 21 frames: the chase starts
    /// them at frames 4 and 20) and second boo; there is no animationList1.</summary>
    static void RegisterGhostIntro(string lowMem)
    {
        AnimationListObject intro = ScriptableObject.CreateInstance<AnimationListObject>();
        intro.animationList = [Anim("GhostIntro_Intro" + lowMem, 2f, 16)];
        intro.animationList0 = [Anim("GhostIntro_Boo" + lowMem, 1f)];
        intro.animationList2 = [Anim("GhostIntro_FlyLeft" + lowMem, 1f, 24)];
        intro.animationList3 = [Anim("GhostIntro_FlyRight" + lowMem, 1f, 24)];
        intro.animationList4 = [Anim("GhostIntro_Boo2" + lowMem, 1f)];
        Put("GhostIntro" + lowMem, intro);
    }

    /// <summary>"GhostAnimations": the game ghost. The big boos and successes are loaded by name through
    /// AnimationReferenceObjects (GhostContainer.LoadAnimator), so their arrays stay empty. Each animation has
    /// its "_Light" match for a MatchingAnimatorLight child.</summary>
    static void RegisterGhost(string lowMem)
    {
        MeshAnimationAsset[] G(string name, float duration, int count = 1) => Enumerable.Range(1, count)
            .Select(i => GhostAnim("Ghost_" + name + (count > 1 ? "_" + i : ""), duration, lowMem)).ToArray();

        GhostAnimations ghost = ScriptableObject.CreateInstance<GhostAnimations>();
        ghost.flyRight = G("FlyRight", 1f)[0];
        ghost.flyLeft = G("FlyLeft", 1f)[0];
        ghost.idleAnimations = G("Idle", 2f, 2);
        ghost.giggleAnimations = G("Giggle", 1f);
        ghost.booSmallAnimations = G("BooSmall", 1f);
        ghost.booMediumAnimations = G("BooMedium", 1.5f);
        ghost.booBigAnimations = [];
        ghost.booBigAnimStrings = RefObjects("BooBig", 2.5f, lowMem);
        ghost.spottedAnimations = G("Spotted", 1.5f);
        ghost.successAnimations = [];
        ghost.successAnimStrings = RefObjects("Success", 2f, lowMem);
        ghost.openMouthAnimationsStart = G("OpenMouthStart", 0.5f);
        ghost.openMouthAnimationsLoop = G("OpenMouthLoop", 1f);
        ghost.afterMediumBooAnimations = G("AfterMediumBoo", 1f);
        ghost.afterBigBooAnimations = G("AfterBigBoo", 0.5f);
        ghost.eatPlumAnimations = G("EatPlum", 1.5f);
        ghost.eatChiliAnimations = G("EatChili", 1.5f);
        ghost.eatSodaAnimations = G("EatSoda", 1.5f);
        ghost.plumBooAnimations = G("PlumBoo", 2f);
        ghost.chiliBooAnimations = G("ChiliBoo", 2f);
        ghost.soapBooAnimations = G("SoapBoo", 2f);
        ghost.listenAnimations = G("Listen", 2f);
        ghost.listenEndAnimations = G("ListenEnd", 0.5f);
        Put("GhostAnimations" + lowMem, ghost);
    }

    /// <summary>A ghost animation (24 frames: the fly animation keeps its frame across turns) and its
    /// "_Light" match, registered as MatchingMeshAnimator loads it: name + "_Light" + "_LowMem".</summary>
    static MeshAnimationAsset GhostAnim(string name, float duration, string lowMem)
    {
        PutAnim(name + "_Light" + lowMem, duration, 24);
        return PutAnim(name + lowMem, duration, 24);
    }

    /// <summary>Two AnimationReferenceObjects "Ghost&lt;kind&gt;Ref_1/2", each pointing at one animation.</summary>
    static string[] RefObjects(string kind, float duration, string lowMem) => Enumerable.Range(1, 2).Select(i =>
    {
        AnimationReferenceObject reference = ScriptableObject.CreateInstance<AnimationReferenceObject>();
        reference.animToLoad = [GhostAnim("Ghost_" + kind + "_" + i, duration, lowMem)];
        return Put("Ghost" + kind + "Ref_" + i + lowMem, reference).name;
    }).ToArray();

    /// <summary>Every animation VictimContainer, RunOutOfDoorAnimatorContainer and the title intro load for a
    /// victim: "&lt;victim&gt;_&lt;animation&gt;" with its "_Light", "_Face" and "_FaceNervous" layers.
    /// Reaction and ScaredLarge come as numbered variants ("_1", "_2", ..., as many as bigScareAmounts);
    /// the rest as one plain asset. The title intro also loads "oldman_Idle_2".</summary>
    static void RegisterVictims(string[] victims, string lowMem)
    {
        string[] animations = VictimMetaData.animationNames
            .Concat(VictimMetaData.nurseryAnimationNames).Concat(VictimMetaData.bedRoomAnimationNames)
            .Concat(VictimMetaData.kitchenAnimationNames).Concat(VictimMetaData.livingRoomAnimationNames)
            .Concat(VictimMetaData.toiletAnimationNames).Concat(VictimMetaData.atticAnimationNames)
            .Distinct().ToArray();
        foreach (string victim in victims)
        {
            foreach (string animation in animations)
            {
                int variants = animation switch
                {
                    VictimMetaData.REACTION => 2,
                    VictimMetaData.SCARED_LARGE => VictimMetaData.bigScareAmounts[victim],
                    _ => 0,
                };
                string name = victim + "_" + animation;
                if (variants == 0) VictimAnim(name, Duration(animation), lowMem);
                for (int i = 1; i <= variants; i++) VictimAnim(name + "_" + i, Duration(animation), lowMem);
            }
        }
        VictimAnim("oldman_Idle_2", 2f, lowMem);
    }

    static float Duration(string animation) => animation switch
    {
        VictimMetaData.SCARED_LARGE => 2.5f,
        VictimMetaData.SCARED_MEDIUM or VictimMetaData.LIGHT_SWITCH or VictimMetaData.LIGHT_SWITCH_LOW => 1.5f,
        VictimMetaData.IDLE or VictimMetaData.DANCING or VictimMetaData.ROCKINGHORSE => 2f,
        _ => 1f,
    };

    static void VictimAnim(string name, float duration, string lowMem)
    {
        foreach (string layer in new[] { "", "_Light", "_Face", "_FaceNervous" })
            PutAnim(name + layer + lowMem, duration, 8, VictimBox);
    }
}
