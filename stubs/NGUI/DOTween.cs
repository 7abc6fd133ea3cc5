// Stand-in for DOTween (namespace DG.Tweening): tweens made by the DO* shortcuts run over frames, driven by one kept
// object made on first use, and fire OnComplete at their end; DOTween.Kill ends a target's tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, OutQuad }

	public delegate void TweenCallback();

	public class Tween
	{
		internal object target;
		internal float duration, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal Func<Action<float>> begin;
		internal Action<float> apply;

		// Advances by dt; true when the tween has ended.
		internal bool Step(float dt)
		{
			if (target is UnityEngine.Object o && o == null) return true;
			if (apply == null) apply = begin();
			elapsed += dt;
			float f = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
			apply(ease == Ease.Linear ? f : f * (2f - f));
			if (f < 1f) return false;
			onComplete?.Invoke();
			return true;
		}
	}

	public class Tweener : Tween { }

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenDriver driver;

		internal static Tweener To(object target, float duration, Func<Action<float>> begin)
		{
			if (driver == null)
			{
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<DOTweenDriver>();
			}
			Tweener t = new Tweener { target = target, duration = duration, begin = begin };
			tweens.Add(t);
			return t;
		}

		// Ends the target's tweens, first bringing them to their end (and OnComplete) when complete is set; returns how many.
		public static int Kill(object target, bool complete = false)
		{
			List<Tween> found = tweens.FindAll(t => Equals(t.target, target));
			foreach (Tween t in found)
			{
				tweens.Remove(t);
				if (complete) t.Step(float.MaxValue);
			}
			return found.Count;
		}
	}

	public class DOTweenDriver : MonoBehaviour
	{
		void Update()
		{
			foreach (Tween t in DOTween.tweens.ToArray())
				if (DOTween.tweens.Contains(t) && t.Step(Time.deltaTime)) DOTween.tweens.Remove(t);
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(target, duration, () =>
			{
				Vector3 from = target.position;
				return f =>
				{
					Vector3 v = from + (endValue - from) * f;
					target.position = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
				};
			});
		}

		public static Tweener DOFade(this Material target, float endValue, float duration)
		{
			return DOTween.To(target, duration, () =>
			{
				float from = target.color.a;
				return f => { Color c = target.color; c.a = from + (endValue - from) * f; target.color = c; };
			});
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}
}
