// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence and the enums; a small tween engine driven by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease
	{
		Linear,
		InSine,
		OutQuad,
		InCubic,
		InBack,
		OutBack,
	}

	public enum RotateMode
	{
		Fast,
		FastBeyond360,
	}

	// Anything that runs on the tween clock: a Tweener (one value) or a Sequence (a timeline of tweens and callbacks).
	public abstract class Tween
	{
		internal object id;
		internal object target;
		internal float delay;
		internal int loops = 1;
		internal Ease ease;
		internal bool isRelative;
		internal TweenCallback onComplete;

		internal bool active = true;      // false once killed
		internal bool isPlaying = true;   // tweens play on their own from the next update
		internal Sequence parent;         // set when nested in a sequence, which then drives it
		internal bool delayComplete;
		internal float elapsedDelay;
		internal bool startedUp;
		internal bool isComplete;
		internal float position;          // time inside the current loop
		internal int completedLoops;

		// Frame times summed in floats fall a hair short (35 x 0.02 < 0.7), so anything due within this counts as reached.
		internal const float Epsilon = 1e-5f;

		internal Tween(Ease defaultEase)
		{
			ease = defaultEase;
			TweenManager.Add(this);
		}

		// The outermost sequence holding this tween (or the tween itself).
		internal Tween Root
		{
			get
			{
				Tween t = this;
				while (t.parent != null) t = t.parent;
				return t;
			}
		}

		// Length of one loop, without the delay.
		internal abstract float Duration { get; }

		// Length of the whole tween inside a parent sequence: delay plus every loop.
		internal float Span { get { return delay + Duration * (loops < 0 ? 1 : loops); } }

		internal float Elapsed { get { return completedLoops * Duration + position; } }

		// Captures the start values; called the first time the tween is rendered (after its delay).
		internal abstract void Startup();

		// Renders the tween at a time inside the current loop (uneased; each kind applies its ease).
		internal abstract void RenderLoop(float time);

		// Puts the tween back at the start of a loop (a sequence rewinds what it holds and rearms its callbacks).
		internal abstract void Rewind();

		internal bool TargetDestroyed
		{
			get { return target is UnityEngine.Object o && o == null; }
		}

		// Moves the tween forward by dt (after its delay), through its loops, and completes it at the end.
		internal void AdvanceBy(float dt)
		{
			if (!active || isComplete) return;
			if (!startedUp)
			{
				startedUp = true;
				Startup();
				if (!active) return;
			}
			float dur = Duration;
			if (dur <= Epsilon)
			{
				RenderLoop(0f);
				if (!active) return;
				completedLoops = loops < 0 ? 1 : loops;
				Complete();
				return;
			}
			float newPos = position + dt;
			while (newPos >= dur - Epsilon)
			{
				RenderLoop(dur);
				if (!active) return;
				position = dur;
				completedLoops++;
				newPos -= dur;
				if (newPos < 0f) newPos = 0f;
				if (loops >= 0 && completedLoops >= loops)
				{
					Complete();
					return;
				}
				position = 0f;
				Rewind();
				if (!active) return;
			}
			RenderLoop(newPos);
			position = newPos;
		}

		internal void Complete()
		{
			isComplete = true;
			if (onComplete != null) TweenManager.Invoke(onComplete);
			if (parent == null && active) KillNow();
		}

		// Jumps to the end (firing what falls due on the way) for Kill(true).
		internal void GotoEnd()
		{
			if (!active || isComplete) return;
			delayComplete = true;
			if (loops < 0)
			{
				if (startedUp) return;
				AdvanceBy(0f);
				return;
			}
			float remaining = Duration * loops - Elapsed;
			AdvanceBy(remaining < 0f ? 0f : remaining);
			if (active && !isComplete)
			{
				// Rounding left it short of the end.
				AdvanceBy(Duration);
			}
		}

		// Top-level step from the manager.
		internal void Step(float dt)
		{
			if (!active || !isPlaying || parent != null) return;
			if (TargetDestroyed)
			{
				KillNow();
				return;
			}
			if (!delayComplete)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay - Epsilon) return;
				dt = elapsedDelay - delay;
				if (dt < 0f) dt = 0f;
				delayComplete = true;
			}
			AdvanceBy(dt);
		}

		// Back to the very start, for a parent sequence starting a new loop.
		internal void RewindToStart()
		{
			position = 0f;
			completedLoops = 0;
			isComplete = false;
			Rewind();
		}

		internal virtual void KillNow()
		{
			active = false;
			isPlaying = false;
		}
	}

	// A tween of one value from its start (read when it starts) to an end value.
	public abstract class Tweener : Tween
	{
		bool broken;

		internal Tweener() : base(TweenManager.DefaultEase) { }

		internal float duration;

		internal override float Duration { get { return duration; } }

		internal override void Startup()
		{
			if (TargetDestroyed) { broken = true; return; }
			try { Capture(); }
			catch (Exception e) { Fail(e); }
		}

		internal override void RenderLoop(float time)
		{
			if (broken) return;
			if (TargetDestroyed)
			{
				// A nested tween whose object is gone stays silent; the sequence goes on.
				broken = true;
				if (parent == null) KillNow();
				return;
			}
			float t = duration <= 0f ? 1f : time / duration;
			try { Apply(EaseCurve.Evaluate(ease, t)); }
			catch (Exception e) { Fail(e); }
		}

		internal override void Rewind()
		{
			RenderLoop(0f);
		}

		void Fail(Exception e)
		{
			broken = true;
			UnityEngine.EngineHost.Report(e);
			if (parent == null) KillNow();
		}

		internal abstract void Capture();

		// Sets the value at the eased fraction e (0 = start, 1 = end; eases may overshoot).
		internal abstract void Apply(float e);
	}

	// A timeline of nested tweens, intervals and callbacks; it drives what it holds.
	public sealed class Sequence : Tween
	{
		internal sealed class Item
		{
			public float time;
			public Tween tween;
			public TweenCallback callback;
			public bool fired;
		}

		internal readonly List<Item> items = new List<Item>();
		internal float duration;
		internal float lastStart;

		internal Sequence() : base(Ease.Linear) { }

		internal override float Duration { get { return duration; } }

		internal override void Startup() { }

		internal void AddTween(float time, Tween t)
		{
			if (t == null || !t.active || t.parent != null || t == this || t.startedUp) return;
			if (t.loops < 0) t.loops = 1;   // nested tweens cannot loop forever
			t.parent = this;
			TweenManager.Remove(t);
			Insert(new Item { time = time, tween = t });
			lastStart = time;
			float end = time + t.Span;
			if (end > duration) duration = end;
		}

		internal void AddCallback(float time, TweenCallback callback)
		{
			if (callback == null) return;
			Insert(new Item { time = time, callback = callback });
			lastStart = time;
			if (time > duration) duration = time;
		}

		void Insert(Item item)
		{
			// Sorted by time; items at the same time keep the order they were added in.
			int i = items.Count;
			while (i > 0 && items[i - 1].time > item.time) i--;
			items.Insert(i, item);
		}

		internal override void RenderLoop(float time)
		{
			float p = time;
			if (ease != Ease.Linear && duration > 0f) p = EaseCurve.Evaluate(ease, time / duration) * duration;
			Tween root = Root;
			for (int i = 0; i < items.Count; i++)
			{
				if (!root.active) return;
				Item item = items[i];
				if (item.callback != null)
				{
					if (!item.fired && p >= item.time - Epsilon)
					{
						item.fired = true;
						TweenManager.Invoke(item.callback);
					}
					continue;
				}
				Tween child = item.tween;
				if (child.isComplete) continue;
				float local = p - item.time - child.delay;
				if (local < -Epsilon) continue;
				if (local < 0f) local = 0f;
				float span = child.Span - child.delay;
				if (local > span) local = span;
				float dt = local - child.Elapsed;
				child.AdvanceBy(dt < 0f ? 0f : dt);
			}
		}

		internal override void Rewind()
		{
			// Back to the start of a loop: later tweens first, so the earliest start values win.
			for (int i = items.Count - 1; i >= 0; i--)
			{
				Item item = items[i];
				item.fired = false;
				Tween child = item.tween;
				if (child == null || !child.startedUp) continue;
				child.RewindToStart();
			}
		}

		internal override void KillNow()
		{
			base.KillNow();
			foreach (Item item in items)
				if (item.tween != null) item.tween.KillNow();
		}
	}
}
