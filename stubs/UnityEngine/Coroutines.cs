// Stand-in for the Unity 4 engine (UnityEngine): yield instructions, AsyncOperation/ResourceRequest and the coroutine scheduler.
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;      // the method name when started by name (StopCoroutine(name) stops it)
		internal object wait;      // what it last yielded
		internal int frame;        // frame of that yield
		internal double time;      // game time of that yield
		internal bool done;
		internal Coroutine waiter; // the coroutine that yielded this one
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary>Runs coroutines: started at once up to their first yield, then resumed by EngineHost.Step.</summary>
	internal static class Scheduler
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
			running.Add(c);
			Advance(c);
			return c;
		}

		/// <summary>Stops the owner's coroutines of that name, or all of them for null.</summary>
		internal static void Stop(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in running)
				if (ReferenceEquals(c.owner, owner) && (name == null || c.name == name)) c.done = true;
		}

		internal static void Clear() { running.Clear(); }

		/// <summary>After Update (endOfFrame false) or after OnGUI, at the end of the frame (true).</summary>
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (endOfFrame ? c.wait is WaitForEndOfFrame : Ready(c)) Advance(c);
			}
			running.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine c)
		{
			object w = c.wait;
			if (w is WaitForEndOfFrame || Time.frameCount <= c.frame) return false;
			if (w is WaitForSeconds s) return Time.time >= c.time + s.seconds - 1e-6;
			if (w is Coroutine n) return n.done;
			if (w is AsyncOperation a) return a.isDone;
			if (w is WWW www) return SpinWait.SpinUntil(() => www.isDone, 10000); // the host runs frames faster than real time: a download finishes within the frame that waits for it
			return true;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { Debug.LogError(e.ToString()); c.done = true; return; }
				if (c.done) return; // stopped from inside
				if (!more)
				{
					c.done = true;
					Coroutine w = c.waiter;
					if (w != null && !w.done && w.wait == c) Advance(w); // a finished nested coroutine resumes its waiter at once
					return;
				}
				object y = c.routine.Current;
				if (y is IEnumerator nested) y = Start(c.owner, nested, c.name); // runs as a nested coroutine under the same name
				c.wait = y;
				c.frame = Time.frameCount;
				c.time = Time.time;
				if (y is Coroutine n && n.done) continue;
				if (y is Coroutine m) m.waiter = c;
				return;
			}
		}
	}
}
