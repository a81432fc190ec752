// Stand-in for DOTween (DG.Tweening): the DO... shortcuts on Unity components (move, scale, rotate, jump, fade, text, kill).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static T On<T>(T tween, object target) where T : Tween
		{
			tween.target = target;
			return tween;
		}

		static Vector3 WithAxis(Vector3 v, int axis, float value)
		{
			if (axis == 0) v.x = value;
			else v.y = value;
			return v;
		}

		// ---- Transform: position ----

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return On(Lerp.Vector(() => target.position, v => target.position = v, endValue, duration), target);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return On(Lerp.Float(() => target.position.x, x => target.position = WithAxis(target.position, 0, x), endValue, duration), target);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return On(Lerp.Float(() => target.position.y, y => target.position = WithAxis(target.position, 1, y), endValue, duration), target);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return On(Lerp.Vector(() => target.localPosition, v => target.localPosition = v, endValue, duration), target);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return On(Lerp.Float(() => target.localPosition.x, x => target.localPosition = WithAxis(target.localPosition, 0, x), endValue, duration), target);
		}

		// The game never asks for snapping.
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			// The snapping argument is ignored here, so y always moves smoothly; in DOTween, true
			// rounds each tweened value to a whole number.
			return On(Lerp.Float(() => target.localPosition.y, y => target.localPosition = WithAxis(target.localPosition, 1, y), endValue, duration), target);
		}

		// ---- Transform: jump (a Sequence, like the library) ----

		public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			return Jump(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration);
		}

		public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			return Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration);
		}

		static Sequence Jump(Transform target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter,
			Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			Sequence s = On(DOTween.Sequence(), target);
			s.ease = TweenManager.DefaultEase;
			s.Append(On(new JumpTweener(getter, setter, endValue, jumpPower, numJumps, duration), target));
			return s;
		}

		// ---- Transform: scale and rotation ----

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return On(Lerp.Vector(() => target.localScale, v => target.localScale = v, endValue, duration), target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return On(new RotationTweener(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode), target);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return On(new RotationTweener(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode), target);
		}

		// ---- fades and text ----

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return On(Lerp.Float(() => target.alpha, a => target.alpha = a, endValue, duration), target);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			if (endValue < 0f) endValue = 0f;
			else if (endValue > 1f) endValue = 1f;
			return On(Lerp.Float(() => target.volume, v => target.volume = v, endValue, duration), target);
		}

		// Types endValue in over the duration.
		public static Tweener DOText(this Text target, string endValue, float duration)
		{
			return On(new TextTweener(() => target.text, s => target.text = s, endValue, duration), target);
		}

		// ---- kill ----

		// Kills the tweens started on this component (not those nested in a sequence, which the sequence drives).
		public static void DOKill(this Component target, bool complete = false)
		{
			TweenManager.KillByTarget(target, complete);
		}
	}
}
