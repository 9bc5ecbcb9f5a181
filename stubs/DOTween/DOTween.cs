// Stand-in for DOTween (DG.Tweening): each tween moves its value from where it is when it starts to the
// target over its duration on the engine stand-in's frame time. A zero duration applies at once and
// completes (OnComplete) on the next frame; a Sequence plays its tweens one after another.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, OutQuart }

    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal bool started, killed, inSequence;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        internal abstract void Begin();
        internal abstract void Apply(float t);

        // Advances the tween by dt; true once it has finished (or is dead).
        internal virtual bool Tick(float dt)
        {
            if (killed || TargetGone()) return true;
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            Apply(Eased(t));
            if (t < 1) return false;
            Complete();
            return true;
        }

        internal void Complete()
        {
            killed = true;
            onComplete?.Invoke();
        }

        bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action begin;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            TweenManager.Add(this);
            if (duration <= 0)
            {
                started = true;
                begin();
                apply(1);
            }
        }

        internal override void Begin() { begin(); }
        internal override void Apply(float t) { apply(t); }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> items = new List<Tween>();
        int index;

        internal Sequence() { TweenManager.Add(this); }

        internal override void Begin() { }
        internal override void Apply(float t) { }

        internal override bool Tick(float dt)
        {
            if (killed) return true;
            while (index < items.Count)
            {
                if (!items[index].Tick(dt)) return false;
                dt = 0;
                index++;
            }
            Complete();
            return true;
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.FrameUpdate += Update;
            Engine.OnReset += () => tweens.Clear();
        }

        internal static void Add(Tween tween) { tweens.Add(tween); }

        static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.inSequence) continue;
                bool done;
                try { done = tween.Tick(Time.deltaTime); }
                catch (Exception e) { Debug.LogError(e); done = true; }
                if (done) tweens.Remove(tween);
            }
            tweens.RemoveAll(t => t.killed && t.inSequence);
        }

        internal static int Kill(Func<Tween, bool> match, bool complete)
        {
            int n = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed || !match(tween)) continue;
                if (complete && !tween.inSequence) tween.Tick(float.MaxValue);
                tween.killed = true;
                if (tween is Sequence sequence) sequence.items.ForEach(item => item.killed = true);
                tweens.Remove(tween);
                n++;
            }
            return n;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static int KillAll(bool complete = false) { return TweenManager.Kill(t => true, complete); }

        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T from = default;
            return new Tweener(target, duration, () => from = get(), t => set(lerp(from, end, t)));
        }

        internal static Tweener To(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return To(target, get, set, end, duration, (a, b, t) => a + (b - a) * t);
        }

        internal static Tweener To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return To(target, get, set, end, duration, (a, b, t) => a + (b - a) * t);
        }

        // A shake: random offsets around where it began, fading out, ending where it began.
        internal static Tweener Shake(object target, Func<Vector3> get, Action<Vector3> set, Vector3 strength, float duration)
        {
            Vector3 from = default;
            System.Random random = new System.Random();
            return new Tweener(target, duration, () => from = get(), t =>
            {
                if (t >= 1) { set(from); return; }
                float k = 1 - t;
                set(from + new Vector3(Rand(random) * strength.x * k, Rand(random) * strength.y * k, Rand(random) * strength.z * k));
            });
        }

        static float Rand(System.Random random) { return (float)(random.NextDouble() * 2 - 1); }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween tween, bool complete = false)
        {
            if (tween == null) return;
            TweenManager.Kill(t => t == tween, complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence sequence, Tween tween)
        {
            if (sequence.killed) return sequence; // as DOTween: a killed sequence refuses it; the tween plays on its own
            tween.inSequence = true;
            sequence.items.Add(tween);
            return sequence;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform transform, Vector3 endValue, float duration, bool snapping = false)
        {
            // snapping is ignored here, as it is in every shortcut below that takes it. DOTween
            // rounds the tweened values to whole numbers when snapping is true.
            return DOTween.To(transform, () => transform.position, v => transform.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform transform, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(transform, () => transform.position.x, x => { Vector3 p = transform.position; transform.position = new Vector3(x, p.y, p.z); }, endValue, duration);
        }

        public static Tweener DOMoveZ(this Transform transform, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(transform, () => transform.position.z, z => { Vector3 p = transform.position; transform.position = new Vector3(p.x, p.y, z); }, endValue, duration);
        }

        public static Tweener DORotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The stub tweens localRotation by interpolating Euler angles one component at a time.
            // DOTween's DORotate turns the world rotation, and with RotateMode.Fast it takes the
            // shortest way round. Here, going from 350° to 10° sweeps back through 180°.
            return DOTween.To(transform, () => transform.localRotation.eulerAngles, v => transform.localRotation = Quaternion.Euler(v), endValue, duration);
        }

        public static Tweener DORotateQuaternion(this Transform transform, Quaternion endValue, float duration)
        {
            // The quaternion is converted to Euler angles and passed to DORotate, so it gets the
            // same local, per-component interpolation. DOTween's DORotateQuaternion tweens the
            // world rotation as a quaternion.
            return transform.DORotate(endValue.eulerAngles, duration);
        }

        public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration)
        {
            return DOTween.To(transform, () => transform.localScale, v => transform.localScale = v, endValue, duration);
        }

        public static Tweener DOShakePosition(this Transform transform, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // vibrato, randomness and fadeOut are ignored in this stub. A new random offset is set
            // every frame and always fades out. In DOTween, vibrato sets how many shakes occur,
            // and fadeOut false keeps full strength to the end.
            return DOTween.Shake(transform, () => transform.localPosition, v => transform.localPosition = v, new Vector3(strength, strength, 0), duration);
        }

        public static Tweener DOShakeRotation(this Transform transform, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return DOTween.Shake(transform, () => transform.localRotation.eulerAngles, v => transform.localRotation = Quaternion.Euler(v), strength, duration);
        }

        public static Tweener DOShakeScale(this Transform transform, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return DOTween.Shake(transform, () => transform.localScale, v => transform.localScale = v, new Vector3(strength, strength, strength), duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(t => ReferenceEquals(t.target, target), complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => (Vector3)target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOAnchorPos3DZ(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => target.localPosition.z, z => { Vector3 p = target.localPosition; target.localPosition = new Vector3(p.x, p.y, z); }, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(target, () => (Vector3)target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            // richTextEnabled is ignored, because Substring counts the characters of tags as
            // visible text. DOTween keeps rich-text tags whole when richTextEnabled is true.
            return new Tweener(target, duration, () => { }, t => target.text = endValue.Substring(0, (int)Math.Round(endValue.Length * t)));
        }
    }

    /// <summary>DOTween Pro's animation component: plays or kills its own animation (a scale pulse).</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        [SerializeField] internal float duration = 1;
        [SerializeField] internal Vector3 endValue = new Vector3(1.1f, 1.1f, 1.1f);
        Tween tween;

        public void DOPlay()
        {
            tween?.Kill();
            tween = transform.DOScale(endValue, duration);
        }

        public void DOKill()
        {
            tween?.Kill();
            tween = null;
        }
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    // Only imported by the game (CardGroupView), nothing of it is used.
    internal class Path { }
}
