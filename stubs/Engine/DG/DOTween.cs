// Stand-in for DOTween (DG.Tweening): tweens, eases, loops and callbacks, stepped by the stand-in frame loop. Written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum LoopType { Restart, Yoyo, Incremental }

	public enum Ease
	{
		Unset, Linear, OutQuad, OutCubic, InExpo, OutExpo, OutBack
	}

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();

		internal static void Add(Tween t) { tweens.Add(t); }

		// Called once per frame by the stand-in frame loop; dt is the unscaled frame time.
		internal static void Step(float dt)
		{
			foreach (var t in tweens.ToArray()) {
				if (!t.active) continue;
				if (t.target is UnityEngine.Object o && o == null) { t.Kill(); continue; }	// target destroyed
				// Every tween in this stub runs on scaled time. DOTween can also run a tween on
				// unscaled time, but this stub offers no way to choose that.
				t.Update(dt * Time.timeScale);
			}
			tweens.RemoveAll(t => !t.active);
		}

		public static int KillAll()
		{
			var all = tweens.ToArray();
			foreach (var t in all) t.Kill();
			tweens.Clear();
			return all.Length;
		}

		// Kills the tweens whose target is targetOrId.
		public static int Kill(object targetOrId)
		{
			if (targetOrId == null) return 0;
			int n = 0;
			// DOTween itself also kills tweens whose id equals targetOrId. This stub has no ids,
			// so it compares only targets, using Equals.
			foreach (var t in tweens.ToArray())
				if (t.active && Equals(t.target, targetOrId)) { t.Kill(); n++; }
			return n;
		}

		internal static int KillTarget(object target)
		{
			int n = 0;
			foreach (var t in tweens.ToArray())
				if (t.active && ReferenceEquals(t.target, target)) { t.Kill(); n++; }
			return n;
		}

		// Tweens the alpha of a Color reached through getter/setter; the other channels are read each step.
		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return ValueTweener<float>.Float(null, () => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration);
		}
	}

	public abstract class Tween
	{
		internal object target;
		internal float duration, delay, delayElapsed, position;	// position: time inside the current loop
		internal int loops = 1, completedLoops;
		internal LoopType loopType;
		internal Ease easeType = Ease.OutQuad;
		internal AnimationCurve easeCurve;
		internal bool isRelative, autoKill = true, active = true, playing = true, started, isComplete;
		internal TweenCallback onComplete;

		internal abstract void Startup();						// captures the start value (first update after the delay)
		internal abstract void Apply(float eased, int loopIndex);

		internal void Update(float dt)
		{
			if (!playing || isComplete) return;
			if (delayElapsed < delay) {
				delayElapsed += dt;
				if (delayElapsed < delay) return;
				dt = delayElapsed - delay;
				delayElapsed = delay;
			}
			if (!started) { started = true; Startup(); }
			position += dt;
			if (duration <= 0f) { position = 0f; completedLoops = loops < 0 ? 0 : loops - 1; Render(1f); if (loops >= 0) Complete(); return; }
			while (position >= duration) {
				if (loops >= 0 && completedLoops + 1 >= loops) { position = duration; Render(1f); Complete(); return; }
				position -= duration;
				completedLoops++;
			}
			Render(position / duration);
		}

		internal void Render(float t)
		{
			if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) t = 1f - t;
			Apply(easeCurve != null ? easeCurve.Evaluate(t) : Eases.Evaluate(easeType, t), loopType == LoopType.Incremental ? completedLoops : 0);
		}

		void Complete()
		{
			isComplete = true;
			if (autoKill) active = false; else playing = false;
			onComplete?.Invoke();
		}

		internal void Kill() { active = false; }

		internal void Rewind(bool includeDelay)
		{
			playing = false;
			isComplete = false;
			position = 0f;
			completedLoops = 0;
			if (includeDelay) delayElapsed = 0f;
			if (started) Render(0f);
		}
	}

	public abstract class Tweener : Tween { }

	// A tween between a start value (read on start) and an end value, through getter/setter.
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		T start, end;

		ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.target = target; this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.lerp = lerp; this.add = add;
			DOTween.Add(this);
		}

		internal override void Startup() { start = getter(); if (isRelative) end = add(start, end); }
		internal override void Apply(float eased, int loopIndex) { setter(lerp(start, end, eased + loopIndex)); }

		internal static Tweener Float(object target, DOGetter<float> g, DOSetter<float> s, float end, float d)
		{ return new ValueTweener<float>(target, g, s, end, d, (a, b, t) => a + (b - a) * t, (a, b) => a + b); }
		internal static Tweener Vector2(object target, DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 end, float d)
		{ return new ValueTweener<Vector2>(target, g, s, end, d, (a, b, t) => a + (b - a) * t, (a, b) => a + b); }
		internal static Tweener Vector3(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d)
		{ return new ValueTweener<Vector3>(target, g, s, end, d, (a, b, t) => a + (b - a) * t, (a, b) => a + b); }
		internal static Tweener Color(object target, DOGetter<Color> g, DOSetter<Color> s, Color end, float d)
		{ return new ValueTweener<Color>(target, g, s, end, d, (a, b, t) => a + (b - a) * t, (a, b) => a + b); }
	}

	// A tween along a polyline at constant speed: the start value followed by the points that build() gives for it.
	internal sealed class PolylineTweener : Tweener
	{
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		readonly Func<Vector3, List<Vector3>> build;
		List<Vector3> points;
		float[] lengths;

		internal PolylineTweener(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Func<Vector3, List<Vector3>> build, float duration)
		{
			this.target = target; this.getter = getter; this.setter = setter; this.build = build; this.duration = duration;
			DOTween.Add(this);
		}

		internal override void Startup()
		{
			points = build(getter());
			lengths = new float[points.Count];
			for (int i = 1; i < points.Count; i++) lengths[i] = lengths[i - 1] + UnityEngine.Vector3.Distance(points[i - 1], points[i]);
		}

		internal override void Apply(float eased, int loopIndex)
		{
			float total = lengths[lengths.Length - 1], d = Mathf.Clamp01(eased) * total;
			int i = 1;
			while (i < points.Count - 1 && lengths[i] < d) i++;
			if (points.Count == 1 || total <= 0f) { setter(points[points.Count - 1]); return; }
			float seg = lengths[i] - lengths[i - 1];
			setter(seg <= 0f ? points[i] : points[i - 1] + (points[i] - points[i - 1]) * ((d - lengths[i - 1]) / seg));
		}
	}

	internal static class Eases
	{
		internal static float Evaluate(Ease e, float t)
		{
			switch (e) {
				// Unset is fixed to OutQuad here. In DOTween, Unset takes the changeable default
				// ease, which is OutQuad unless it is set otherwise.
				case Ease.Unset: case Ease.OutQuad: return Out(0, t);
				case Ease.OutCubic: return Out(1, t);
				case Ease.InExpo: return In(2, t);
				case Ease.OutExpo: return Out(2, t);
				case Ease.OutBack: return Out(3, t);
				default: return t;		// Linear
			}
		}

		static float Out(int family, float t) { return 1f - In(family, 1f - t); }

		// The "In" curve of each family the game uses (Quad, Cubic, Expo, Back).
		static float In(int family, float t)
		{
			switch (family) {
				case 0: case 1: return Mathf.Pow(t, family + 2);
				case 2: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
				// The Back overshoot is fixed at DOTween's default of 1.70158. DOTween lets
				// SetEase change it, which this stub cannot do.
				default: const float s = 1.70158f; return t * t * ((s + 1f) * t - s);
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; t.easeCurve = null; return t; }
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.easeCurve = animCurve; return t; }
		// -1 loops forever; 0 plays once, like 1.
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { t.isRelative = true; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}
}
