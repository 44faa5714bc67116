// Stand-in for DOTween (DG.Tweening), a Unity tweening package not served by any registry.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only these eases exist here. DOTween also has many others (such as OutBounce and
    /// OutElastic), LoopType.Incremental, and rotate modes beyond Fast.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutCubic, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast }

    // A tween runs over simulated time: Goto(T) sets its elapsed time (loops included) and plays what T reaches.
    public class Tween
    {
        internal UnityEngine.Object target;
        internal float dur, time;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal Action onUpdate, onComplete;
        internal bool started, done, killed;

        internal Tween() { }
        internal float Full => loops < 0 ? float.PositiveInfinity : dur * loops;
        internal virtual bool Dead => (object)target != null && target == null;
        internal virtual void Start() { }
        internal virtual void Apply(float lt) { }

        internal bool Goto(float T)
        {
            if (!started) { started = true; Start(); }
            time = T = Math.Min(T, Full);
            bool end = T >= Full - 1e-4f;
            int loop = end ? loops - 1 : dur > 0 ? (int)(T / dur) : 0;
            float lt = end ? dur : T - loop * dur;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? dur - lt : lt);
            onUpdate?.Invoke();
            if (end) { done = true; onComplete?.Invoke(); }
            return end;
        }
    }

    // A tween of one target's value: init runs at its first update, reads the start value and returns the setter of eased progress.
    public class Tweener : Tween
    {
        readonly Func<Action<float>> init;
        Action<float> set;

        internal Tweener(UnityEngine.Object target, float dur, Func<Action<float>> init) { this.target = target; this.dur = dur; this.init = init; }
        internal override void Start() => set = init();
        internal override void Apply(float lt) => set(Eval(ease, dur > 0 ? lt / dur : 1));

        static float Eval(Ease e, float x)
        {
            const float P = MathF.PI, c = 1.70158f;
            switch (e)
            {
                case Ease.InSine: return 1 - MathF.Cos(x * P / 2);
                case Ease.OutSine: return MathF.Sin(x * P / 2);
                case Ease.InOutSine: return (1 - MathF.Cos(P * x)) / 2;
                case Ease.InQuad: return x * x;
                case Ease.OutQuad: return 1 - (1 - x) * (1 - x);
                case Ease.InOutQuad: return x < 0.5f ? 2 * x * x : 1 - 2 * (1 - x) * (1 - x);
                case Ease.OutCubic: return 1 - MathF.Pow(1 - x, 3);
                case Ease.OutBack: return 1 + (c + 1) * MathF.Pow(x - 1, 3) + c * (x - 1) * (x - 1);
                default: return x;
            }
        }
    }

    // Children (tweens, and callbacks as empty tweens) each start at a time of the sequence.
    public class Sequence : Tween
    {
        readonly List<(float at, Tween tw)> items = new List<(float, Tween)>();
        float last;

        internal Sequence() { ease = Ease.Linear; }
        internal override bool Dead => items.Exists(i => i.tw.Dead);
        internal override void Apply(float lt)
        {
            foreach (var (at, tw) in items)
                if (!tw.done && lt >= at - 1e-4f) tw.Goto(Math.Max(0, lt - at));
        }

        Sequence Insert(float at, Tween t)
        {
            DOTween.all.Remove(t);
            items.Add((at, t));
            dur = Math.Max(dur, at + t.Full);
            return this;
        }
        public Sequence Append(Tween t) { last = dur; return Insert(dur, t); }
        public Sequence Join(Tween t) => Insert(last, t);
        public Sequence AppendInterval(float d) { last = dur; dur += d; return this; }
        public Sequence AppendCallback(Action cb) => Insert(dur, new Tween { onComplete = cb });
        public Sequence InsertCallback(float at, Action cb) => Insert(at, new Tween { onComplete = cb });
    }

    class TweenWait : CustomYieldInstruction
    {
        readonly Tween t;
        public TweenWait(Tween t) { this.t = t; }
        public override bool keepWaiting => !t.done && !t.killed && !t.Dead;
    }

    public static class DOTween
    {
        internal static readonly List<Tween> all = new List<Tween>();
        static readonly Func<bool> busy = () => all.Exists(t => t.loops >= 0 && !t.killed && !t.Dead);

        internal static T Add<T>(T t) where T : Tween
        {
            // (Re-)hook into the engine, also after an Engine.Shutdown (it clears both hooks): the old run's tweens go.
            if (!Engine.BusyChecks.Contains(busy))
            {
                all.Clear();
                Engine.BusyChecks.Add(busy);
                Engine.TweenPhase -= Step;
                Engine.TweenPhase += Step;
            }
            all.Add(t);
            return t;
        }

        static void Step()
        {
            foreach (var t in all.ToArray())
            {
                if (t.killed) continue;
                try { t.killed = t.Dead || t.Goto(t.time + Time.deltaTime); }
                catch (Exception e) { t.killed = true; Debug.LogException(e); }
            }
            all.RemoveAll(t => t.killed);
        }

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>
        /// Tweens are matched here only by target reference. DOTween's Kill also matches tween ids
        /// and can complete tweens before killing them, and this stub has neither.
        /// </summary>
        public static int Kill(object target)
        {
            int n = 0;
            foreach (var t in all)
                if (!t.killed && ReferenceEquals(t.target, target)) { t.killed = true; n++; }
            all.RemoveAll(t => t.killed);
            return n;
        }
    }
}
