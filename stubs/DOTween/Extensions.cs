// Stand-in for DOTween (DG.Tweening), a Unity tweening package not served by any registry.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween { t.ease = e; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType type = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = type; return t; }
        public static T OnUpdate<T>(this T t, Action cb) where T : Tween { t.onUpdate = cb; return t; }
        public static T OnComplete<T>(this T t, Action cb) where T : Tween { t.onComplete = cb; return t; }
    }

    public static class TweenExtensions
    {
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);
    }

    public static class ShortcutExtensions
    {
        static Tweener V(UnityEngine.Object o, float d, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end) =>
            DOTween.Add(new Tweener(o, d, () =>
            {
                Vector3 a = get(), b = end(a);
                return k => set(a + (b - a) * k);
            }));

        // Rotations go the short way round on each Euler axis.
        static Vector3 Near(Vector3 a, Vector3 b) => a + new Vector3(W(b.x - a.x), W(b.y - a.y), W(b.z - a.z));
        static float W(float d) => ((d % 360 + 540) % 360) - 180;

        public static Tweener DOMove(this Transform t, Vector3 v, float d) => V(t, d, () => t.position, x => t.position = x, a => v);
        public static Tweener DOScale(this Transform t, float v, float d) => V(t, d, () => t.localScale, x => t.localScale = x, a => Vector3.one * v);
        public static Tweener DORotate(this Transform t, Vector3 v, float d, RotateMode m = RotateMode.Fast) =>
            V(t, d, () => t.eulerAngles, x => t.rotation = Quaternion.Euler(x), a => Near(a, v));
        public static Tweener DOLocalRotate(this Transform t, Vector3 v, float d, RotateMode m = RotateMode.Fast) =>
            V(t, d, () => t.localRotation.eulerAngles, x => t.localRotation = Quaternion.Euler(x), a => Near(a, v));
        public static Tweener DOFade(this CanvasGroup g, float v, float d) =>
            V(g, d, () => new Vector3(g.alpha, 0, 0), x => g.alpha = x.x, a => new Vector3(v, 0, 0));

        // Shakes around the start with a shrinking amplitude, back at the start at the end.
        public static Tweener DOShakePosition(this Transform t, float d, Vector3 strength, int vibrato = 10) =>
            DOTween.Add(new Tweener(t, d, () =>
            {
                Vector3 s = t.localPosition;
                return k =>
                {
                    // The shake here is fixed sine waves per axis, fading linearly to the start,
                    // with no randomness. DOTween's DOShakePosition shakes in random directions.
                    float a = k * vibrato * d * 2 * MathF.PI, f = 1 - k;
                    t.localPosition = s + new Vector3(strength.x * MathF.Sin(a), strength.y * MathF.Sin(a * 1.7f), strength.z * MathF.Sin(a * 1.3f)) * f;
                };
            }) { ease = Ease.Linear });

        public static int DOKill(this Component c) => DOTween.Kill(c);
    }
}
