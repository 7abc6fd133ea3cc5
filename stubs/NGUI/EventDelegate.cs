// Stand-in for NGUI's EventDelegate: a callback, or a method called by name on a target, kept in lists such as UIButton.onClick.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback callback;
	MonoBehaviour target;
	string methodName;

	public EventDelegate(Callback call) { callback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public void Execute()
	{
		if (callback != null) { callback(); return; }
		if (target == null) return;
		MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (m != null) m.Invoke(target, null);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call) { return Add(list, new EventDelegate(call)); }
	// As NGUI's: a callback equal to one already in the list (the same delegate, or the same MonoBehaviour
	// target and method name) is not added again; a closure over locals is a new callback each time.
	public static EventDelegate Add(List<EventDelegate> list, EventDelegate del)
	{
		foreach (EventDelegate d in list) if (d.Equals(del)) return d;
		list.Add(del); return del;
	}

	MonoBehaviour Target { get { return callback != null ? callback.Target as MonoBehaviour : target; } }
	string MethodName { get { return callback != null ? callback.Method.Name : methodName; } }

	public override bool Equals(object obj)
	{
		EventDelegate o = obj as EventDelegate;
		if (o == null) return false;
		if (callback != null && callback.Equals(o.callback)) return true;
		return Target != null && Target == o.Target && MethodName == o.MethodName;
	}

	public override int GetHashCode() { return MethodName == null ? 0 : MethodName.GetHashCode(); }

	// Runs each delegate in turn; a handler may change the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++) list[i].Execute();
	}
}
