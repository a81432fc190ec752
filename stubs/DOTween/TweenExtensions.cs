// Stand-in for DOTween (DG.Tweening): the settings (SetEase, SetDelay, ..., Append, Join, ...) and controls (Play, Pause, Kill) of a tween.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetId<T>(this T t, object id) where T : Tween
		{
			if (t != null && t.active) t.id = id;
			return t;
		}

		// DOKill on that object kills the tween too.
		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			if (t != null && t.active) t.target = target;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.active) t.ease = ease;
			return t;
		}

		// The end value becomes an offset from the start value (read when the tween starts).
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			if (t != null && t.active && !t.startedUp) t.isRelative = isRelative;
			return t;
		}

		// -1 loops forever. Each loop starts over from the start values.
		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			if (t == null || !t.active || t.startedUp) return t;
			if (t.parent != null && loops < 0) loops = 1;
			t.loops = loops;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && t.active && !t.startedUp) t.delay = delay < 0f ? 0f : delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.active) t.onComplete = action;
			return t;
		}

		// Adds the tween at the end of the sequence.
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (s != null && s.active) s.AddTween(s.duration, t);
			return s;
		}

		// Adds the tween at the same time as the last tween, callback or interval added.
		public static Sequence Join(this Sequence s, Tween t)
		{
			if (s != null && s.active) s.AddTween(s.lastStart, t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s == null || !s.active) return s;
			s.lastStart = s.duration;
			if (interval > 0f) s.duration += interval;
			return s;
		}

		// The callback runs when the sequence reaches the current end.
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null && s.active) s.AddCallback(s.duration, callback);
			return s;
		}
	}

	public static class TweenExtensions
	{
		// Stops the tween for good; with complete true it first jumps to its end (firing its callbacks).
		// A null or dead tween, or one nested in a sequence, is left alone.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active || t.parent != null) return;
			if (complete && !t.TargetDestroyed)
			{
				t.GotoEnd();
				if (!t.active) return;
			}
			t.KillNow();
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.parent == null) t.isPlaying = true;
			return t;
		}

		public static T Pause<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.parent == null) t.isPlaying = false;
			return t;
		}
	}
}
