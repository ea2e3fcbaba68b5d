// Stands in for DOTween (DG.Tweening): tweens on the simulated clock that really move, scale, rotate and colour their targets.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    // Easing is linear for every ease.
    public enum Ease { Unset, Linear, InQuad, OutBack, OutBounce, OutExpo }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear }
    public enum PathMode { Ignore }
    public enum RotateMode { FastBeyond360 }
    public enum LogBehaviour { ErrorsOnly, Verbose }

    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    // What DOTween.Init returns, to set the capacity: capacity and logging mean nothing here.
    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    sealed class DOTweenInit : IDOTweenInit
    {
        public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) => this;
    }

    // One tween: after its delay it reads its start value, then plays `loops` times over `duration`
    // seconds (for a speed-based tween, duration is units per second and becomes distance / speed).
    public class Tweener
    {
        internal readonly UnityEngine.Object target;
        internal float duration, delay, time;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool speedBased, started, killed;
        internal Func<float> startup;      // reads the start value, returns the distance to cover
        internal Action<float> apply;      // sets the value at progress 0..1
        internal Action<float> reached;    // paths: fires the waypoints passed up to progress 0..1
        TweenCallback onComplete;
        internal TweenCallback<int> onWaypointChange;

        internal Tweener(UnityEngine.Object target, float duration) { this.target = target; this.duration = duration; }

        public Tweener SetEase(Ease ease) => this;
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener SetLoops(int loops) => SetLoops(loops, LoopType.Restart);
        public Tweener SetLoops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
        public Tweener SetSpeedBased() { speedBased = true; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
        public Tweener OnWaypointChange(TweenCallback<int> action) { onWaypointChange = action; return this; }

        bool Gone => killed || !(target is null) && target == null;

        internal void Advance(float dt)
        {
            if (Gone) { killed = true; return; }
            time += dt;
            if (time < delay) return;
            if (!started)
            {
                started = true;
                float distance = startup();
                if (speedBased) duration = duration > 0 ? distance / duration : 0;
            }
            float t = time - delay;
            bool done = loops >= 0 && t >= duration * loops - 1e-4f;
            int loop = done ? Math.Max(loops, 1) - 1 : (int)(t / duration);
            float p = done ? 1 : t / duration - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            apply(p);
            reached?.Invoke(p);
            if (done && !Gone) Finish();
        }

        internal void Finish()
        {
            killed = true;
            try { onComplete?.Invoke(); } catch (Exception e) { World.Report(e); }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        public static IDOTweenInit Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) => new DOTweenInit();

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 from = default;
            return Add(new Tweener(null, duration) { startup = () => { from = getter(); return (endValue - from).magnitude; }, apply = p => setter(from + (endValue - from) * p) });
        }

        internal static Tweener Add(Tweener t) { tweens.Add(t); return t; }

        // The host's hook (not game API): EngineHost's frame loop advances every tween by dt once a frame,
        // after coroutines and before LateUpdate. Tweens made during the step start in the next one.
        public static void Step(float dt)
        {
            foreach (var t in tweens.ToArray())
                if (!t.killed)
                    try { t.Advance(dt); } catch (Exception e) { t.killed = true; World.Report(e); }
            tweens.RemoveAll(t => t.killed);
        }

        // The host's hook (not game API): EngineHost.Reset drops every tween and pending phone answer.
        public static void Clear()
        {
            tweens.Clear();
            AndroidJavaObject.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vec(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false)
        {
            Vector3 from = default;
            return DOTween.Add(new Tweener(target, duration)
            {
                startup = () => { from = get(); return (end - from).magnitude; },
                apply = p =>
                {
                    var v = from + (end - from) * p;
                    set(snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v);
                }
            });
        }

        static Tweener Num(Component target, Func<float> get, Action<float> set, float end, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(target, duration) { startup = () => { from = get(); return Math.Abs(end - from); }, apply = p => set(from + (end - from) * p) });
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => Vec(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) => Num(t, () => t.position.x, x => { var v = t.position; v.x = x; t.position = v; }, endValue, duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) => Num(t, () => t.position.y, y => { var v = t.position; v.y = y; t.position = v; }, endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => Vec(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) => Num(t, () => t.localPosition.y, y => { var v = t.localPosition; v.y = y; t.localPosition = v; }, endValue, duration);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => Vec(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        // The angles go from the current Euler angles straight to endValue, so 0 to 359 is a full turn.
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode) => Vec(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) => Vec(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, snapping);

        // A decaying back-and-forth of the scale (vibrato swings, `strength` at first), ending where it began.
        // It is the same every time: randomness is not used.
        public static Tweener DOShakeScale(this Transform t, float duration, float strength, int vibrato, float randomness)
        {
            Vector3 from = default;
            return DOTween.Add(new Tweener(t, duration)
            {
                startup = () => { from = t.localScale; return 0; },
                apply = p => t.localScale = p >= 1 ? from : from + Vector3.one * (strength * (1 - p) * MathF.Sin(2 * MathF.PI * vibrato * p))
            });
        }

        // The path starts at the current local position (waypoint 0) and runs along straight lines at an even
        // pace. OnWaypointChange fires with i as waypoint i is reached (path[i-1]; i == path.Length on arrival).
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Ignore, int resolution = 10)
        {
            var pts = new Vector3[path.Length + 1];
            var at = new float[path.Length + 1];
            int next = 1;
            Tweener tw = null;
            tw = new Tweener(t, duration)
            {
                startup = () =>
                {
                    pts[0] = t.localPosition;
                    Array.Copy(path, 0, pts, 1, path.Length);
                    for (int i = 1; i < pts.Length; i++) at[i] = at[i - 1] + (pts[i] - pts[i - 1]).magnitude;
                    return at[^1];
                },
                apply = p =>
                {
                    float d = p * at[^1];
                    int i = 1;
                    while (i < pts.Length - 1 && at[i] < d) i++;
                    float seg = at[i] - at[i - 1];
                    t.localPosition = seg > 0 ? pts[i - 1] + (pts[i] - pts[i - 1]) * ((d - at[i - 1]) / seg) : pts[i];
                },
                reached = p =>
                {
                    while (next < pts.Length && (p >= 1 || at[next] <= p * at[^1]) && !tw.killed)
                        tw.onWaypointChange?.Invoke(next++);
                }
            };
            return DOTween.Add(tw);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = default;
            return DOTween.Add(new Tweener(target, duration)
            {
                startup = () => { from = target.color; return 0; },
                apply = p => target.color = new Color(from.r + (endValue.r - from.r) * p, from.g + (endValue.g - from.g) * p, from.b + (endValue.b - from.b) * p, from.a + (endValue.a - from.a) * p)
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration) => Num(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        // Kills the tweens made on this target; with complete, they first jump to their end and call OnComplete.
        public static void DOKill(this Component target, bool complete = false)
        {
            foreach (var t in DOTween.tweens.ToArray())
                if (!t.killed && ReferenceEquals(t.target, target))
                {
                    if (complete && t.loops >= 0) t.Advance(1e9f);
                    t.killed = true;
                }
        }
    }
}
