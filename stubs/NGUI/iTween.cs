// Stand-in for iTween: each call adds a tween component that runs over frames (Time.deltaTime) after its delay and,
// when done, sends its oncomplete message by name (with oncompleteparams) to oncompletetarget or its own object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each static call adds an iTween component to the target, copying its hashtable with the keys
/// lowercased and reading time, delay, islocal and easetype at once. Update counts down the delay,
/// then Begin captures the start and end values and sends onstart. After that, each frame eases
/// elapsed/time and applies it. At a factor of 1 the component disables and destroys itself, then
/// sends oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutSine, easeOutExpo }

	enum Kind { Move, MoveBy, Scale, Rotate, Fade, Shake }

	Kind kind;
	Dictionary<string, object> args;
	float time = 1f, delay, elapsed;
	bool running, local;
	EaseType ease = EaseType.easeOutExpo;
	Vector3[] path;
	Vector3 start, end;
	float[] startAlpha;
	Renderer[] renderers;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// An odd count of arguments drops the last one here; iTween's Hash logs an error and
		// returns null instead.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Fade, args); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.Shake, args); }

	// Ends every tween of the object where it stands, without its oncomplete.
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) { t.running = false; t.enabled = false; Destroy(t); }
	}

	static void Launch(GameObject target, Kind kind, Hashtable hash)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = new Dictionary<string, object>();
		foreach (DictionaryEntry e in hash) t.args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		t.time = t.Float("time", 1f);
		t.delay = t.Float("delay", 0f);
		t.local = t.args.TryGetValue("islocal", out object l) && (bool)l;
		if (t.args.TryGetValue("easetype", out object ease)) t.ease = ease is EaseType et ? et : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString());
	}

	float Float(string key, float fallback) { return args.TryGetValue(key, out object v) ? Convert.ToSingle(v) : fallback; }

	// A vector from "key" (a Vector3 or a Transform's value) or else from the x, y, z keys over the given base.
	Vector3 Vector(string key, Vector3 basis)
	{
		if (args.TryGetValue(key, out object v)) return v is Transform tr ? (key == "scale" ? tr.localScale : tr.position) : (Vector3)v;
		return new Vector3(Float("x", basis.x), Float("y", basis.y), Float("z", basis.z));
	}

	Vector3 Position { get { return local ? transform.localPosition : transform.position; } set { if (local) transform.localPosition = value; else transform.position = value; } }

	void Begin()
	{
		running = true;
		switch (kind)
		{
			case Kind.Move:
				start = Position;
				path = args.TryGetValue("path", out object p) ? (Vector3[])p : null;
				end = path != null ? path[path.Length - 1] : Vector("position", start);
				break;
			case Kind.MoveBy: start = Position; end = start + Vector("amount", Vector3.zero); break;
			case Kind.Scale: start = transform.localScale; end = Vector("scale", start); break;
			case Kind.Rotate: start = transform.localEulerAngles; end = start + Vector("amount", Vector3.zero) * 360f; break;
			case Kind.Shake: start = Position; end = Vector("amount", Vector3.zero); break;
			case Kind.Fade:
				renderers = GetComponentsInChildren<Renderer>();
				startAlpha = new float[renderers.Length];
				for (int i = 0; i < renderers.Length; i++) startAlpha[i] = renderers[i].material.color.a;
				end = new Vector3(Float("alpha", 0f), 0f);
				break;
		}
		Callback("onstart");
	}

	void Update()
	{
		if (!running)
		{
			if (delay > 0f) { delay -= Time.deltaTime; return; }
			Begin();
		}
		else elapsed += Time.deltaTime;
		float f = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(f, Ease(f));
		if (f < 1f) return;
		running = false;
		enabled = false;
		Destroy(this);
		Callback("oncomplete");
	}

	static Vector3 L(Vector3 a, Vector3 b, float e) { return a + (b - a) * e; }

	float Ease(float f)
	{
		switch (ease)
		{
			case EaseType.linear: return f;
			case EaseType.easeOutSine: return (float)Math.Sin(f * Math.PI / 2);
			default: return f >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * f);
		}
	}

	void Apply(float f, float e)
	{
		switch (kind)
		{
			case Kind.Move:
				if (path == null) { Position = L(start, end, e); break; }
				// Along the path's straight legs, from the start through each point.
				float along = e * path.Length;
				// iTween itself curves through the points on a Catmull-Rom spline, while here the
				// path is straight legs. For example, with 3 points and an eased factor of 0.5,
				// along is 1.5, so the object sits halfway between the first and second points.
				int leg = Mathf.Min((int)along, path.Length - 1);
				Position = L(leg == 0 ? start : path[leg - 1], path[leg], along - leg);
				break;
			case Kind.MoveBy: Position = L(start, end, e); break;
			case Kind.Scale: transform.localScale = L(start, end, e); break;
			case Kind.Rotate: transform.localEulerAngles = L(start, end, e); break;
			case Kind.Shake:
				// Random offsets within the amount, dying away, and back in place at the end.
				Vector3 r = new Vector3(UnityEngine.Random.Range(-end.x, end.x), UnityEngine.Random.Range(-end.y, end.y), UnityEngine.Random.Range(-end.z, end.z));
				Position = f >= 1f ? start : start + r * (1f - f);
				break;
			case Kind.Fade:
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] == null) continue;
					Color c = renderers[i].material.color;
					c.a = startAlpha[i] + (end.x - startAlpha[i]) * e;
					renderers[i].material.color = c;
				}
				break;
		}
	}

	// Sends the named message with its params to the named target, or to this object.
	void Callback(string name)
	{
		if (!args.TryGetValue(name, out object method) || method == null) return;
		GameObject target = args.TryGetValue(name + "target", out object t) && t is GameObject g ? g : gameObject;
		args.TryGetValue(name + "params", out object value);
		target.SendMessage(method.ToString(), value, SendMessageOptions.DontRequireReceiver);
	}
}
