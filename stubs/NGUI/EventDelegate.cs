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
	public static EventDelegate Add(List<EventDelegate> list, EventDelegate del) { list.Add(del); return del; }

	// Runs each delegate in turn; a handler may change the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++) list[i].Execute();
	}
}
