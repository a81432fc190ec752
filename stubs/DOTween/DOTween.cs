// Stand-in for DOTween (DG.Tweening): the DOTween static class and the tween clock hooked to the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public static class DOTween
	{
		public static Sequence Sequence()
		{
			return new Sequence();
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Lerp.Float(getter, setter, endValue, duration);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Lerp.Color(getter, setter, endValue, duration);
		}

		// Tweens only the alpha of a colour; the other channels are left as they are.
		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return new AlphaTweener(getter, setter, endValue, duration);
		}

		// Shakes a Vector3 around its start value, fading out, and brings it back there at the end.
		public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength,
			int vibrato, float randomness, bool ignoreZAxis)
		{
			return new ShakeTweener(getter, setter, duration, strength, vibrato, ignoreZAxis);
		}

		public static void PauseAll()
		{
			foreach (Tween t in TweenManager.Running()) t.isPlaying = false;
		}

		public static void PlayAll()
		{
			foreach (Tween t in TweenManager.Running()) t.isPlaying = true;
		}

		// The live tweens with that id, or null when there is none.
		public static List<Tween> TweensById(object id)
		{
			if (id == null) return null;
			var list = new List<Tween>();
			foreach (Tween t in TweenManager.Running())
				if (Equals(t.id, id)) list.Add(t);
			return list.Count == 0 ? null : list;
		}
	}

	// The tween clock: every live top-level tween, stepped once a frame by the engine host.
	internal static class TweenManager
	{
		internal static readonly Ease DefaultEase = Ease.OutQuad;

		static readonly List<Tween> s_tweens = new List<Tween>();

		static TweenManager()
		{
			EngineHost.OnTweenUpdate += Update;
			EngineHost.OnReset += Reset;
		}

		internal static void Add(Tween t) { s_tweens.Add(t); }

		internal static void Remove(Tween t) { s_tweens.Remove(t); }

		// Live tweens not nested in a sequence (a snapshot, safe to kill from).
		internal static List<Tween> Running()
		{
			var list = new List<Tween>();
			foreach (Tween t in s_tweens)
				if (t.active && t.parent == null) list.Add(t);
			return list;
		}

		static void Update()
		{
			float dt = Time.deltaTime;
			// Tweens made during this pass (in callbacks) start on the next one.
			foreach (Tween t in s_tweens.ToArray())
			{
				try { t.Step(dt); }
				catch (Exception e)
				{
					EngineHost.Report(e);
					t.Root.KillNow();
				}
			}
			s_tweens.RemoveAll(t => !t.active);
		}

		// Runs a callback; like the library's safe mode, an exception in it is logged and the tweens go on.
		internal static void Invoke(TweenCallback callback)
		{
			try { callback(); }
			catch (Exception e) { EngineHost.Report(e); }
		}

		static void Reset()
		{
			foreach (Tween t in s_tweens.ToArray()) t.KillNow();
			s_tweens.Clear();
		}

		// Kills the top-level tweens whose target is that object.
		internal static void KillByTarget(object target, bool complete)
		{
			foreach (Tween t in Running())
				if (ReferenceEquals(t.target, target) && t.active) t.Kill(complete);
		}
	}

	// The ease curves: each maps 0..1 to 0..1 (Back overshoots in between).
	internal static class EaseCurve
	{
		const float Overshoot = 1.70158f;

		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			switch (ease)
			{
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2.0);
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InCubic:
					return t * t * t;
				case Ease.InBack:
					return t * t * ((Overshoot + 1f) * t - Overshoot);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
				default:
					return t;
			}
		}
	}
}
