// Stand-in for the DOTween tweening library (DG.Tweening): tweens of a Transform's position,
// rotation (eulerAngles) and scale, DOTween.To over any Vector3, and sequences, with relative end
// values and loops. Every live tween is advanced each frame by Time.deltaTime from a hidden
// "[DOTween]" object kept across scenes, as the library does; the ease is linear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour
    {
        ErrorsOnly
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative;
        internal bool started;
        private float elapsed;

        internal abstract float OneLoop();
        internal abstract void Render(float position);

        /// <summary>True once the object the tween moves has been destroyed (the library then kills the tween).</summary>
        internal virtual bool TargetGone { get { return false; } }

        /// <summary>The length in seconds, with every loop unless includeLoops is false (infinite loops: Infinity).</summary>
        public float Duration(bool includeLoops = true)
        {
            if (!includeLoops) return OneLoop();
            return loops < 0 ? float.PositiveInfinity : OneLoop() * loops;
        }

        /// <summary>Shows the tween as it is at that time from its start, loops included.</summary>
        internal void Goto(float time)
        {
            float d = OneLoop();
            if (d <= 0)
            {
                Render(0);
                return;
            }
            int loop = (int)(time / d);
            if (loops > 0) loop = Math.Min(loop, loops - 1);
            float within = Math.Max(0, Math.Min(d, time - loop * d));
            if (loopType == LoopType.Yoyo && loop % 2 == 1) within = d - within;
            Render(within);
        }

        /// <summary>Moves the tween on; true once it has completed.</summary>
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            Goto(Math.Min(elapsed, Duration()));
            return elapsed >= Duration();
        }
    }

    /// <summary>A Vector3 value going from where it is at the tween's start to its end value; axis -1 moves every axis.</summary>
    public class Tweener : Tween
    {
        private readonly DOGetter<Vector3> getter;
        private readonly DOSetter<Vector3> setter;
        private readonly Vector3 endValue;
        private readonly float duration;
        private readonly int axis;
        private readonly UnityEngine.Object target;
        private Vector3 from, to;

        internal Tweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, int axis, UnityEngine.Object target)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.axis = axis;
        }

        internal override float OneLoop() { return duration; }
        internal override bool TargetGone { get { return !(target is null) && !target; } }

        internal override void Render(float position)
        {
            if (!started)
            {
                started = true;
                from = getter();
                to = relative ? from + endValue : endValue;
            }
            Vector3 value = Vector3.Lerp(from, to, duration > 0 ? position / duration : 1);
            if (axis >= 0)
            {
                Vector3 current = getter();
                if (axis == 0) current.x = value.x;
                else if (axis == 1) current.y = value.y;
                else current.z = value.z;
                value = current;
            }
            setter(value);
        }
    }

    public class Sequence : Tween
    {
        private readonly List<(Tween tween, float at)> children = new List<(Tween, float)>();
        private float lastInsert;

        internal override float OneLoop() { return children.Count == 0 ? 0 : children.Max(c => c.at + c.tween.Duration()); }

        /// <summary>Children not reached yet keep still until reached (or, going back, once shown, return to their start).</summary>
        internal override void Render(float position)
        {
            started = true;
            foreach ((Tween tween, float at) in children)
            {
                if (position >= at) tween.Goto(Math.Min(position - at, tween.Duration()));
                else if (tween.started) tween.Goto(0);
            }
        }

        public Sequence Append(Tween t) { return Insert(OneLoop(), t); }
        public Sequence Join(Tween t) { return Insert(lastInsert, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            children.Add((t, atPosition));
            lastInsert = atPosition;
            return this;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> live = new List<Tween>();
        private static DOTweenComponent runner;

        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { Runner(); }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new Tweener(getter, setter, endValue, duration, -1, null));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T tween) where T : Tween
        {
            Runner();
            live.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) { live.Remove(tween); }

        /// <summary>The frame loop's object; made again (and the old tweens dropped) once the engine has ended it.</summary>
        private static void Runner()
        {
            if (runner) return;
            live.Clear();
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTweenComponent>();
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in live.ToList())
                if (t.TargetGone || t.Advance(deltaTime)) live.Remove(t);
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update() { DOTween.Update(Time.deltaTime); }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>The end value is added to the value at the tween's start.</summary>
        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        /// <summary>loops -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.position, v => target.position = v, endValue, duration, -1, target));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.position, v => target.position = v, new Vector3(endValue, 0, 0), duration, 0, target));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.position, v => target.position = v, new Vector3(0, endValue, 0), duration, 1, target));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, -1, target));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.localScale, v => target.localScale = v, new Vector3(0, endValue, 0), duration, 1, target));
        }
    }
}
