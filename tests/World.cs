// The game as the host example starts it, fresh for each test: engine and game state reset, art and scenes
// registered, the first scene placed; the log is kept for the test to read.
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Example;
using IxneTro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    static StringWriter log = new StringWriter();

    /// <summary>Everything logged since the world started.</summary>
    public static string Log => log.ToString();

    /// <summary>A fresh world: the engine and the game's static state back to their start, then the scene placed.</summary>
    public static void Start(string firstScene = Host.FirstScene, string persistentDataPath = null, string startRoom = null, int systemMemorySize = 1024)
    {
        Reset();
        EngineHost.SystemMemorySize = systemMemorySize;
        if (startRoom != null) RoomsHandler.StartRoom = startRoom;
        Host.Setup(persistentDataPath);
        EngineHost.LoadFirstScene(firstScene);
    }

    /// <summary>An empty world: no scene, nothing registered, the game's statics and the log started over.</summary>
    public static void Reset()
    {
        EngineHost.Reset();
        ResetStatics(typeof(Messenger).Assembly);
        log = new StringWriter();
        EngineHost.Log = log;
    }

    /// <summary>The game keeps session state in statics, as a Unity player does across scenes: a new process
    /// would start them over, so each type's statics go back to their defaults and its initialisers run again.</summary>
    static void ResetStatics(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition) continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            if (type.TypeInitializer == null) continue;
            // ConstructorInfo.Invoke does not run a type initializer twice; a direct call does.
            DynamicMethod rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, type.Module, true);
            ILGenerator il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            rerun.Invoke(null, null);
        }
    }

    /// <summary>From the title screen into the game as a player gets there: the play button, then Base and the
    /// start room (the Attic unless another is given).</summary>
    public static void EnterGame(string startRoom = null, int systemMemorySize = 1024)
    {
        Start(startRoom: startRoom, systemMemorySize: systemMemorySize);
        Player.Wait(6);
        Player.Tap(512, 173);
        Player.Wait(4);
        // The victims' on-screen test keeps the planes of the camera that saw the first victim (a static): in a
        // process that is the Attic's, unzoomed; a first victim met in another room would take them zoomed.
        typeof(VictimContainer).GetField("testOutsideViewPlanes", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, GeometryUtility.CalculateFrustumPlanes(Camera.main));
    }

    /// <summary>Each text is in the log after the one before.</summary>
    public static void InOrder(params string[] texts)
    {
        int at = 0;
        foreach (string text in texts)
        {
            int found = Log.IndexOf(text, at, StringComparison.Ordinal);
            Assert.True(found >= 0, "missing in order: " + text);
            at = found + text.Length;
        }
    }

    /// <summary>The animation an object's "Animator" child shows.</summary>
    public static string Playing(Transform owner)
    {
        MeshAnimationAsset animation = owner.Find("Animator").GetComponent<MeshAnimator>().Animation;
        return animation == null ? null : animation.name;
    }

    /// <summary>Lines of the log that contain the text, in order.</summary>
    public static int Count(string text)
    {
        int n = 0;
        foreach (string line in Log.Split('\n')) if (line.Contains(text)) n++;
        return n;
    }
}
