// Stand-in for Unity's coroutines (Unity engine): Coroutine, yield instructions, AsyncOperation/ResourceRequest and the scheduler. Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Coroutines.Wait wait;
		internal int mark;            // frame (or fixed / end-of-frame pass) of the yield
		internal double until;        // WaitForSeconds: scaled time to resume
		internal AsyncOperation op;
		internal List<Coroutine> waiters;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;

		/// <summary>
		/// allowSceneActivation is not consulted, so an operation always goes straight to progress
		/// 1; in Unity a scene load with allowSceneActivation false holds at progress 0.9 until the
		/// flag is set true.
		/// </summary>
		internal void Complete()
		{
			if (isDone) return;
			isDone = true;
			progress = 1f;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	internal static class Coroutines
	{
		internal enum Wait { NextFrame, Seconds, FixedUpdate, EndOfFrame, Routine, Operation }
		internal enum Phase { Update, Fixed, EndOfFrame }
		static int fixedPass, endPass;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			StandIn.coroutines.Add(co);
			Advance(co);
			return co;
		}

		// Runs the routine up to its next yield and notes what it waits for. A nested routine runs at once.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				var y = top.Current;
				co.mark = Time.frameCount;
				if (y is IEnumerator e2) { co.stack.Push(e2); continue; }
				if (y is WaitForSeconds ws) { co.wait = Wait.Seconds; co.until = Time.now + ws.seconds; }
				else if (y is WaitForFixedUpdate) { co.wait = Wait.FixedUpdate; co.mark = fixedPass; }
				else if (y is WaitForEndOfFrame) { co.wait = Wait.EndOfFrame; co.mark = endPass; }
				else if (y is Coroutine c)
				{
					if (c.done) co.wait = Wait.NextFrame;
					else { co.wait = Wait.Routine; (c.waiters ?? (c.waiters = new List<Coroutine>())).Add(co); }
				}
				else if (y is AsyncOperation op) { co.wait = Wait.Operation; co.op = op; }
				else co.wait = Wait.NextFrame;
				return;
			}
		}

		// Ends a routine; a routine waiting on it goes on at once.
		internal static void Finish(Coroutine co)
		{
			if (co.done) return;
			co.done = true;
			co.stack.Clear();
			ResumeWaiters(co);
		}

		static void ResumeWaiters(Coroutine co)
		{
			var w = co.waiters;
			co.waiters = null;
			if (w == null) return;
			foreach (var p in w)
			{
				if (p.done) continue;
				if (p.owner.destroyed || !p.owner.go.activeInHierarchy) { Finish(p); continue; }
				Advance(p);
			}
		}

		internal static void StopAll(MonoBehaviour mb)
		{
			var mine = StandIn.coroutines.FindAll(c => c.owner == mb && !c.done);
			foreach (var c in mine) { c.done = true; c.stack.Clear(); }
			foreach (var c in mine) ResumeWaiters(c);
		}

		// One pass of the scheduler: after Update (yield null, WaitForSeconds, operations), after each physics step
		// (WaitForFixedUpdate) or at the end of the frame (WaitForEndOfFrame).
		internal static void Run(Phase phase)
		{
			if (phase == Phase.Fixed) fixedPass++;
			if (phase == Phase.EndOfFrame) endPass++;
			foreach (var co in StandIn.coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { Finish(co); continue; }
				bool ready;
				switch (co.wait)
				{
					case Wait.NextFrame: ready = phase == Phase.Update && Time.frameCount > co.mark; break;
					case Wait.Seconds: ready = phase == Phase.Update && Time.frameCount > co.mark && Time.now >= co.until - 1e-6; break;
					case Wait.Operation: ready = phase == Phase.Update && Time.frameCount > co.mark && co.op.isDone; break;
					case Wait.FixedUpdate: ready = phase == Phase.Fixed && fixedPass > co.mark; break;
					case Wait.EndOfFrame: ready = phase == Phase.EndOfFrame && endPass > co.mark; break;
					default: ready = false; break;
				}
				if (ready) Advance(co);
			}
		}

		// Invoke / InvokeRepeating calls that are due (scaled time), once per frame each.
		internal static void RunInvokes()
		{
			foreach (var inv in StandIn.invokes.ToArray())
			{
				if (inv.cancelled || inv.due > Time.now + 1e-6) continue;
				if (inv.owner.destroyed) { inv.cancelled = true; continue; }
				if (inv.rate > 0) inv.due += inv.rate; else inv.cancelled = true;
				var m = Life.FindMethod(inv.owner.GetType(), inv.name, null);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called."); continue; }
				Life.Call(inv.owner, m);
			}
		}
	}
}
