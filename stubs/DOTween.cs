// Stand-in for DOTween (DG.Tweening): each DO... call makes a tween that moves its target, frame by frame, from
// the value it has when the tween starts to the one given. A hidden "[DOTween]" object's Update drives them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only these five eases exist, fewer than in DOTween; Evaluate computes each one directly, and
    /// OutQuad is the default.
    /// </summary>
    public enum Ease { Linear, OutQuad, InBack, OutBack, InOutBack }

    /// <summary>
    /// DORotate ignores this mode and lerps the raw Euler angles, whereas DOTween's Fast mode takes
    /// the shortest way round.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public sealed class Tweener
    {
        readonly UnityEngine.Object m_target;
        readonly Func<Action<float>> m_begin;
        readonly float m_duration;
        Action<float> m_apply;
        float m_elapsed, m_delay, m_overshoot = 1.70158f;
        Ease m_ease = Ease.OutQuad;
        TweenCallback m_onUpdate, m_onComplete;
        internal bool m_done;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            m_target = target;
            m_duration = duration;
            m_begin = begin;
            DOTweenComponent.Add(this);
        }

        public Tweener SetEase(Ease ease) { m_ease = ease; return this; }
        public Tweener SetEase(Ease ease, float overshoot) { m_ease = ease; m_overshoot = overshoot; return this; }
        public Tweener SetDelay(float delay) { m_delay = delay; return this; }
        public Tweener OnUpdate(TweenCallback action) { m_onUpdate = action; return this; }
        public Tweener OnComplete(TweenCallback action) { m_onComplete = action; return this; }
        public CustomYieldInstruction WaitForCompletion() => new WaitUntil(() => m_done);

        /// <summary>A tween whose target was destroyed ends without its callbacks.</summary>
        internal void Tick(float deltaTime)
        {
            if (m_target == null) { m_done = true; return; }
            m_elapsed += deltaTime;
            if (m_elapsed < m_delay) return;
            m_apply ??= m_begin();
            float t = m_duration <= 0 ? 1 : Math.Min(1, (m_elapsed - m_delay) / m_duration);
            m_apply(Evaluate(t));
            m_onUpdate?.Invoke();
            if (t < 1) return;
            m_done = true;
            m_onComplete?.Invoke();
        }

        float Evaluate(float t)
        {
            float s = m_overshoot;
            switch (m_ease)
            {
                case Ease.Linear: return t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2;
                    if (t < 1) return 0.5f * (t * t * ((s + 1) * t - s));
                    t -= 2;
                    return 0.5f * (t * t * ((s + 1) * t + s) + 2);
                default: return -t * (t - 2);
            }
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent s_instance;
        readonly List<Tweener> m_tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
        {
            if (s_instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<DOTweenComponent>();
            }
            s_instance.m_tweens.Add(tween);
        }

        void Update()
        {
            foreach (var tween in m_tweens.ToArray()) tween.Tick(Time.deltaTime);
            m_tweens.RemoveAll(t => t.m_done);
        }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, () => { var from = target.alpha; return t => target.alpha = Lerp(from, endValue, t); });

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var from = target.color.a;
                return t => { var c = target.color; c.a = Lerp(from, endValue, t); target.color = c; };
            });

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            new Tweener(target, duration, () => { var from = target.volume; return t => target.volume = Lerp(from, endValue, t); });

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () => { var from = target.localScale; return t => target.localScale = Vector3.LerpUnclamped(from, endValue, t); });

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () => { var from = target.position; return t => target.position = Vector3.LerpUnclamped(from, endValue, t); });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () => { var from = target.localPosition; return t => target.localPosition = Vector3.LerpUnclamped(from, endValue, t); });

        /// <summary>Turns about z by the raw angle difference, so FastBeyond360 spins whole turns.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            new Tweener(target, duration, () => { var from = target.eulerAngles; return t => target.eulerAngles = Vector3.LerpUnclamped(from, endValue, t); });

        public static Tweener DOValue(this Slider target, float endValue, float duration) =>
            new Tweener(target, duration, () => { var from = target.value; return t => target.value = Lerp(from, endValue, t); });
    }
}
