// The host's touch screen, keys and GUI clicks: turns a player's gestures into engine input, frame by frame.
using UnityEngine;

namespace Example;

public static class Player
{
    /// <summary>Runs frames for the given seconds of game time.</summary>
    public static void Wait(float seconds) => EngineHost.Run(seconds);

    /// <summary>One finger down and up again on the next frame (screen pixels, origin bottom left).</summary>
    public static void Tap(float x, float y) => Fingers([new(x, y)], [new(x, y)], 0);

    /// <summary>One finger down at the first point, moved to the second over the seconds, then lifted.</summary>
    public static void Drag(float x1, float y1, float x2, float y2, float seconds) =>
        Fingers([new(x1, y1)], [new(x2, y2)], seconds);

    /// <summary>One finger held still for the seconds, then lifted.</summary>
    public static void Hold(float x, float y, float seconds) => Fingers([new(x, y)], [new(x, y)], seconds);

    /// <summary>Two fingers held still together for the seconds, then lifted together.</summary>
    public static void Touch2(float x1, float y1, float x2, float y2, float seconds) =>
        Fingers([new(x1, y1), new(x2, y2)], [new(x1, y1), new(x2, y2)], seconds);

    /// <summary>A key goes down for one frame (e.g. KeyCode.Escape, the Android back key).</summary>
    public static void Key(KeyCode key)
    {
        EngineHost.PressKey(key);
        EngineHost.Step(EngineHost.FrameTime);
    }

    /// <summary>A click on an OnGUI button, in GUI coordinates (origin top left), for one frame.</summary>
    public static void Click(float x, float y)
    {
        EngineHost.GuiClick = new Vector2(x, y);
        EngineHost.Step(EngineHost.FrameTime);
    }

    /// <summary>
    /// Fingers touch down at <paramref name="from"/> (Began), move in a straight line to <paramref name="to"/>
    /// over the seconds (Moved, or Stationary when still) and lift there (Ended); one frame each.
    /// </summary>
    public static void Fingers(Vector2[] from, Vector2[] to, float seconds)
    {
        float dt = EngineHost.FrameTime;
        int steps = Mathf.RoundToInt(seconds / dt);
        Vector2[] at = (Vector2[])from.Clone();
        Frame(at, at, TouchPhase.Began, dt);
        for (int k = 1; k <= steps; k++)
        {
            Vector2[] next = new Vector2[from.Length];
            for (int i = 0; i < from.Length; i++)
                next[i] = Vector2.Lerp(from[i], to[i], (float)k / steps);
            Frame(at, next, null, dt);
            at = next;
        }
        Frame(at, to, TouchPhase.Ended, dt);
        EngineHost.SetTouches();
    }

    static void Frame(Vector2[] previous, Vector2[] now, TouchPhase? phase, float dt)
    {
        Touch[] touches = new Touch[now.Length];
        for (int i = 0; i < now.Length; i++)
        {
            Vector2 delta = now[i] - previous[i];
            TouchPhase p = phase ?? (delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved);
            touches[i] = new Touch(i, now[i], delta, dt, p);
        }
        EngineHost.SetTouches(touches);
        EngineHost.Step(dt);
    }
}
