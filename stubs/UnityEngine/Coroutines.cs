// Stand-in for the Unity engine (Coroutine, YieldInstruction, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, CustomYieldInstruction) and the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return keepWaiting; }
		void IEnumerator.Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Routine, Custom }
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Wait wait;
		internal int yieldFrame;
		internal double resumeAt;
		internal Coroutine waitFor;
		internal CustomYieldInstruction custom;
		internal bool done;
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		static List<Coroutine> all = new List<Coroutine>();

		internal static void Reset() { all.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			c.stack.Push(routine);
			all.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.Report(e, c.owner, "coroutine"); c.done = true; return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { c.done = true; Resume(c); return; }
					continue;
				}
				object y = top.Current;
				c.yieldFrame = Time.frameCount;
				c.waitFor = null; c.custom = null; c.wait = Coroutine.Wait.Frame;
				if (y is WaitForSeconds ws) { c.wait = Coroutine.Wait.Seconds; c.resumeAt = Time.frameTime + ws.seconds; }
				else if (y is WaitForFixedUpdate) c.wait = Coroutine.Wait.Fixed;
				else if (y is WaitForEndOfFrame) c.wait = Coroutine.Wait.EndOfFrame;
				else if (y is Coroutine co) { if (co.done) continue; c.wait = Coroutine.Wait.Routine; c.waitFor = co; }
				else if (y is CustomYieldInstruction cy) { if (!cy.keepWaiting) continue; c.wait = Coroutine.Wait.Custom; c.custom = cy; }
				else if (y is IEnumerator e) { c.stack.Push(e); continue; }
				return;
			}
		}

		// A coroutine that waits on one that has just ended goes on at once.
		static void Resume(Coroutine ended)
		{
			foreach (Coroutine w in all.ToArray())
				if (!w.done && w.wait == Coroutine.Wait.Routine && ReferenceEquals(w.waitFor, ended)) Advance(w);
		}

		static bool Ready(Coroutine c, Coroutine.Wait phase)
		{
			bool later = Time.frameCount > c.yieldFrame;
			switch (c.wait)
			{
				case Coroutine.Wait.Fixed: return phase == Coroutine.Wait.Fixed;
				case Coroutine.Wait.EndOfFrame: return phase == Coroutine.Wait.EndOfFrame;
				case Coroutine.Wait.Frame: return phase == Coroutine.Wait.Frame && later;
				case Coroutine.Wait.Seconds: return phase == Coroutine.Wait.Frame && later && Time.frameTime + 1e-5 >= c.resumeAt;
				case Coroutine.Wait.Routine: return phase == Coroutine.Wait.Frame && c.waitFor.done;
				default: return phase == Coroutine.Wait.Frame && later && !c.custom.keepWaiting;
			}
		}

		// Resumes the coroutines waiting on this phase: Frame (after Update), Fixed (after the physics step), EndOfFrame.
		internal static void Run(Coroutine.Wait phase)
		{
			foreach (Coroutine c in all.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				bool ready;
				try { ready = Ready(c, phase); }
				catch (Exception e) { Engine.Report(e, c.owner, "coroutine"); c.done = true; continue; }
				if (ready) Advance(c);
			}
			all.RemoveAll(c => c.done);
		}

		internal static void Stop(MonoBehaviour owner, Coroutine co, IEnumerator routine)
		{
			foreach (Coroutine c in all)
				if (ReferenceEquals(c.owner, owner) && (ReferenceEquals(c, co) || (routine != null && ReferenceEquals(c.routine, routine)))) c.done = true;
		}
		internal static void StopAll(MonoBehaviour owner) { foreach (Coroutine c in all) if (ReferenceEquals(c.owner, owner)) c.done = true; }
	}
}
