// Stand-in for DOTween (DG.Tweening): tweens of scale, colour, volume and pitch and delayed calls, with
// delays, eases, yoyo loops and completion callbacks. The engine stand-in advances them each frame with
// scaled time; a tween whose target is destroyed dies with it.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public enum Ease { OutQuad, OutCubic }
	public enum LoopType { Yoyo }

	public class Tween
	{
		internal static readonly List<Tween> running = new List<Tween>();
		internal object target;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal Ease ease;
		internal TweenCallback onComplete;
		internal bool killed;
		internal Func<Action<float>> begin;
		Action<float> apply;

		internal static Tween To(object target, float duration, Func<Action<float>> begin)
		{
			var t = new Tween { target = target, duration = duration, begin = begin };
			running.Add(t);
			return t;
		}

		internal static void Step(float deltaTime)
		{
			foreach (Tween t in running.ToArray())
				if (!t.killed)
					t.Advance(deltaTime);
			running.RemoveAll(t => t.killed);
		}

		void Advance(float deltaTime)
		{
			if (target is Object o && !o)
			{
				killed = true;
				return;
			}
			elapsed += deltaTime;
			if (elapsed < delay)
				return;
			// The start value is read when the tween starts, after its delay.
			apply ??= begin();
			float loop = duration > 0 ? (elapsed - delay) / duration : 1;
			if (loops >= 0 && loop >= loops)
			{
				apply(loops % 2 == 0 ? 0 : 1);
				killed = true;
				onComplete?.Invoke();
				return;
			}
			float f = loop % 1;
			if ((int)loop % 2 == 1)
				f = 1 - f;
			apply(1 - (float)Math.Pow(1 - f, ease == Ease.OutCubic ? 3 : 2));
		}
	}

	public static class ShortcutExtensions
	{
		public static Tween DOScale(this Transform t, float endValue, float duration) => Tween.To(t, duration, () =>
		{
			Vector3 from = t.localScale;
			return f => t.localScale = from + (new Vector3(endValue, endValue, endValue) - from) * f;
		});

		public static Tween DOScaleZ(this Transform t, float endValue, float duration) => Tween.To(t, duration, () =>
		{
			float from = t.localScale.z;
			return f => t.localScale.z = from + (endValue - from) * f;
		});

		public static Tween DOColor(this Material m, Color endValue, float duration) => Tween.To(m, duration, () =>
		{
			Color from = m.color;
			return f => m.color = Color.Lerp(from, endValue, f);
		});

		public static Tween DOFade(this AudioSource a, float endValue, float duration) => Tween.To(a, duration, () =>
		{
			float from = a.volume;
			return f => a.volume = from + (endValue - from) * f;
		});

		public static Tween DOPitch(this AudioSource a, float endValue, float duration) => Tween.To(a, duration, () =>
		{
			float from = a.pitch;
			return f => a.pitch = from + (endValue - from) * f;
		});

		public static int DOKill(this Object target)
		{
			List<Tween> mine = Tween.running.FindAll(t => ReferenceEquals(t.target, target) && !t.killed);
			mine.ForEach(t => t.killed = true);
			return mine.Count;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static Tween SetEase(this Tween t, Ease ease)
		{
			t.ease = ease;
			return t;
		}

		/// <summary>-1 loops for ever.</summary>
		public static Tween SetLoops(this Tween t, int loops, LoopType loopType)
		{
			t.loops = loops;
			return t;
		}

		public static Tween SetDelay(this Tween t, float delay)
		{
			t.delay = delay;
			return t;
		}

		public static Tween OnComplete(this Tween t, TweenCallback action)
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class DOVirtual
	{
		/// <summary>
		/// Delayed calls here wait in scaled time, so a paused game (timeScale 0) holds them back.
		/// DOTween's DelayedCall ignores the time scale unless it is told otherwise.
		/// </summary>
		public static Tween DelayedCall(float delay, TweenCallback callback) => Tween.To(null, 0, () => f => { }).SetDelay(delay).OnComplete(callback);
	}
}
