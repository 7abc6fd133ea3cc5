// Stand-in for Unity's UnityEngine.MonoBehaviour: game scripts with coroutines and Invoke.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Invocation> invocations = new List<Invocation>();
		internal bool started;

		internal class Invocation { public string method; public float at; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine(routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
		}

		public void Invoke(string methodName, float time) { invocations.Add(new Invocation { method = methodName, at = Time.time + time }); }
		public void CancelInvoke() { invocations.Clear(); }

		// Runs the due coroutines and invocations of this frame.
		internal void RunScheduled()
		{
			foreach (Invocation i in invocations.Where(i => i.at <= Time.time).ToList())
			{
				invocations.Remove(i);
				// A method that takes one parameter is still called here, with a default argument,
				// while Unity's Invoke calls only methods without parameters.
				Messages.Call(this, i.method, null);
			}
			foreach (Coroutine c in coroutines.ToList()) { c.Step(); if (c.done) coroutines.Remove(c); }
		}
	}
}
