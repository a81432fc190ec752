// Stand-in for DOTween (DG.Tweening): the kinds of value tweens (float, Vector3, colour, alpha, rotation, text, shake, jump).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	internal sealed class FloatTweener : Tweener
	{
		readonly DOGetter<float> getter;
		readonly DOSetter<float> setter;
		readonly float endValue;
		readonly bool snapping;
		float from, to;

		internal FloatTweener(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, bool snapping)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.snapping = snapping;
		}

		internal override void Capture()
		{
			from = getter();
			to = isRelative ? from + endValue : endValue;
		}

		internal override void Apply(float e)
		{
			float v = from + (to - from) * e;
			if (snapping) v = (float)Math.Round(v);
			setter(v);
		}
	}

	internal sealed class Vector3Tweener : Tweener
	{
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		readonly Vector3 endValue;
		Vector3 from, to;

		internal Vector3Tweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
		}

		internal override void Capture()
		{
			from = getter();
			to = isRelative ? from + endValue : endValue;
		}

		internal override void Apply(float e)
		{
			setter(Vector3.LerpUnclamped(from, to, e));
		}
	}

	internal sealed class ColorTweener : Tweener
	{
		readonly DOGetter<Color> getter;
		readonly DOSetter<Color> setter;
		readonly Color endValue;
		Color from, to;

		internal ColorTweener(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
		}

		internal override void Capture()
		{
			from = getter();
			to = isRelative ? from + endValue : endValue;
		}

		internal override void Apply(float e)
		{
			setter(Color.LerpUnclamped(from, to, e));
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

	// Shakes a Vector3 through random points around its start and ends back on it. Each point turns
	// away from the last by about 180 degrees, give or take up to the randomness.
	internal sealed class ShakeTweener : Tweener
	{
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		readonly float strength;
		readonly int vibrato;
		readonly float randomness;
		readonly bool ignoreZAxis;
		readonly bool fadeOut;
		Vector3[] points;

		internal ShakeTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength,
			int vibrato, float randomness, bool ignoreZAxis, bool fadeOut)
		{
			this.getter = getter;
			this.setter = setter;
			this.duration = duration;
			this.strength = strength;
			this.vibrato = vibrato;
			this.randomness = randomness;
			this.ignoreZAxis = ignoreZAxis;
			this.fadeOut = fadeOut;
			ease = Ease.Linear;
		}

		internal override void Capture()
		{
			Vector3 from = getter();
			int n = Math.Max(2, (int)Math.Round(vibrato * duration));
			points = new Vector3[n + 1];
			points[0] = from;
			points[n] = from;
			float[] dir = RandomDirection();
			for (int i = 1; i < n; i++)
			{
				if (i > 1) dir = TurnAway(dir);
				float s = fadeOut ? strength * (n - i) / n : strength;
				points[i] = from + new Vector3(dir[0] * s, dir[1] * s, dir[2] * s);
			}
		}

		float[] RandomDirection()
		{
			for (;;)
			{
				float[] v = { UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), ignoreZAxis ? 0f : UnityEngine.Random.Range(-1f, 1f) };
				if (Normalize(v)) return v;
			}
		}

		float[] TurnAway(float[] prev)
		{
			float[] back = { -prev[0], -prev[1], -prev[2] };
			double angle = UnityEngine.Random.Range(-randomness, randomness) * Math.PI / 180.0;
			for (int tries = 0; tries < 16; tries++)
			{
				float[] r = RandomDirection();
				float d = r[0] * back[0] + r[1] * back[1] + r[2] * back[2];
				float[] perp = { r[0] - d * back[0], r[1] - d * back[1], r[2] - d * back[2] };
				if (!Normalize(perp)) continue;
				float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
				float[] v = { back[0] * c + perp[0] * s, back[1] * c + perp[1] * s, back[2] * c + perp[2] * s };
				if (Normalize(v)) return v;
			}
			return back;
		}

		static bool Normalize(float[] v)
		{
			float m = (float)Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
			if (m < 1e-4f) return false;
			v[0] /= m;
			v[1] /= m;
			v[2] /= m;
			return true;
		}

		internal override void Apply(float e)
		{
			int n = points.Length - 1;
			float f = e * n;
			int k = (int)Math.Floor(f);
			if (k < 0) k = 0;
			if (k > n - 1) k = n - 1;
			setter(Vector3.LerpUnclamped(points[k], points[k + 1], f - k));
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
