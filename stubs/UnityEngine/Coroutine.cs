// Stand-in for Unity's coroutine types (YieldInstruction, CustomYieldInstruction, WaitForSeconds, AsyncOperation, Coroutine) and their runner.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	// A running coroutine: a stack of enumerators (nested ones pushed) and what the top one waits for.
	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float resumeAt;
		int lastFrame = -1;
		internal bool done;

		internal Coroutine(IEnumerator routine) { stack.Push(routine); }

		bool Waiting()
		{
			if (waitingFor is WaitForSeconds) return Time.time < resumeAt;
			if (waitingFor is CustomYieldInstruction c) return c.keepWaiting;
			if (waitingFor is AsyncOperation op) return !op.isDone;
			if (waitingFor is Coroutine co) return !co.done;
			return false;
		}

		// Runs the coroutine on to its next yield, at most once a frame, unless it still waits.
		internal void Step()
		{
			if (done || lastFrame == Time.frameCount || Waiting()) return;
			lastFrame = Time.frameCount;
			waitingFor = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.Report(e); done = true; return; }
				if (!more) { stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				waitingFor = y;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
			done = true;
		}
	}
}
