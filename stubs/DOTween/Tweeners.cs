// Stand-in for DOTween (DG.Tweening): the kinds of value tweens (float, Vector3, colour, alpha, rotation, text, shake, jump).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	// A value moved from its start to the end value (or by it, when relative) along the eased time.
	internal sealed class LerpTweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly T endValue;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		T from, to;

		internal LerpTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
		}

		internal override void Capture()
		{
			from = getter();
			to = isRelative ? add(from, endValue) : endValue;
		}

		internal override void Apply(float e)
		{
			setter(lerp(from, to, e));
		}
	}

	internal static class Lerp
	{
		internal static Tweener Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new LerpTweener<float>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e, (a, b) => a + b);
		}

		internal static Tweener Vector(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return new LerpTweener<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
		}

		internal static Tweener Color(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return new LerpTweener<Color>(getter, setter, endValue, duration, UnityEngine.Color.LerpUnclamped, (a, b) => a + b);
		}
	}

	// Only the alpha moves; r, g and b are read back each time, so other changes to them survive.
	internal sealed class AlphaTweener : Tweener
	{
		readonly DOGetter<Color> getter;
		readonly DOSetter<Color> setter;
		readonly float endValue;
		float from, to;

		internal AlphaTweener(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
		}

		internal override void Capture()
		{
			from = getter().a;
			to = isRelative ? from + endValue : endValue;
		}

		internal override void Apply(float e)
		{
			Color c = getter();
			c.a = from + (to - from) * e;
			setter(c);
		}
	}

	// Rotation through Euler angles. Fast takes the short way round on each axis; FastBeyond360 and
	// relative rotations turn by the whole amount given (720 is two full turns).
	internal sealed class RotationTweener : Tweener
	{
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		readonly Vector3 endValue;
		readonly RotateMode mode;
		Vector3 from, change;

		internal RotationTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.mode = mode;
		}

		internal override void Capture()
		{
			from = getter();
			if (isRelative)
				change = endValue;
			else if (mode == RotateMode.FastBeyond360)
				change = endValue - from;
			else
				change = new Vector3(Shortest(endValue.x - from.x), Shortest(endValue.y - from.y), Shortest(endValue.z - from.z));
		}

		static float Shortest(float delta)
		{
			float d = delta % 360f;
			if (d > 180f) d -= 360f;
			else if (d <= -180f) d += 360f;
			return d;
		}

		internal override void Apply(float e)
		{
			setter(from + change * e);
		}
	}

	// Types the end text in from the left over the old one.
	internal sealed class TextTweener : Tweener
	{
		readonly DOGetter<string> getter;
		readonly DOSetter<string> setter;
		readonly string endValue;
		string from;

		internal TextTweener(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue ?? "";
			this.duration = duration;
		}

		internal override void Capture()
		{
			from = getter() ?? "";
		}

		internal override void Apply(float e)
		{
			int len = endValue.Length;
			int n = (int)Math.Round(len * e);
			if (n < 0) n = 0;
			if (n > len) n = len;
			string rest = from.Length > n ? from.Substring(n) : "";
			setter(endValue.Substring(0, n) + rest);
		}
	}

	// Shakes a Vector3 through random points around its start, fading out, and ends back on it.
	internal sealed class ShakeTweener : Tweener
	{
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		readonly float strength;
		readonly int vibrato;
		readonly bool ignoreZAxis;
		Vector3[] points;

		internal ShakeTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength,
			int vibrato, bool ignoreZAxis)
		{
			this.getter = getter;
			this.setter = setter;
			this.duration = duration;
			this.strength = strength;
			this.vibrato = vibrato;
			this.ignoreZAxis = ignoreZAxis;
			ease = Ease.Linear;
		}

		internal override void Capture()
		{
			Vector3 from = getter();
			int n = Math.Max(2, (int)Math.Round(vibrato * duration));
			points = new Vector3[n + 1];
			points[0] = from;
			points[n] = from;
			for (int i = 1; i < n; i++)
			{
				float s = strength * (n - i) / n;
				points[i] = from + new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), ignoreZAxis ? 0f : UnityEngine.Random.Range(-s, s));
			}
		}

		internal override void Apply(float e)
		{
			int n = points.Length - 1;
			int k = Math.Min(n - 1, (int)Math.Floor(e * n));
			setter(Vector3.LerpUnclamped(points[k], points[k + 1], e * n - k));
		}
	}

	// The content of a DOJump sequence: straight to the end point with numJumps hops of jumpPower on
	// top. The sequence's ease drives it; SetRelative on the sequence makes the end an offset.
	internal sealed class JumpTweener : Tweener
	{
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		readonly Vector3 endValue;
		readonly float jumpPower;
		readonly int numJumps;
		Vector3 from, to;

		internal JumpTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.jumpPower = jumpPower;
			this.numJumps = numJumps < 1 ? 1 : numJumps;
			this.duration = duration;
			ease = Ease.Linear;
		}

		internal override void Capture()
		{
			from = getter();
			bool relative = isRelative || (parent != null && parent.isRelative);
			to = relative ? from + endValue : endValue;
		}

		internal override void Apply(float e)
		{
			Vector3 p = Vector3.LerpUnclamped(from, to, e);
			float hops = e * numJumps;
			float frac = hops - (float)Math.Floor(hops);
			if (e >= 1f) frac = 0f;
			p.y += jumpPower * 4f * frac * (1f - frac);
			setter(p);
		}
	}
}
