// Small working replacement for DOTween (DG.Tweening): tweens and sequences driven by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only some of DOTween's eases; DOTween also has the Expo, Circ, Elastic and
    /// Bounce families and others.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InBack, OutBack, InOutBack }

    /// <summary>
    /// This stub has no Incremental, which DOTween offers as a third loop type.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// This stub has no WorldAxisAdd or LocalAxisAdd, which DOTween also has.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Delay;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal TweenCallback m_OnComplete;
        // False once killed or completed.
        internal bool m_Active = true;
        internal bool m_Started;
        internal float m_Elapsed;
        int m_Loop;

        internal abstract float Duration { get; }
        internal float FullDuration => Duration * Math.Max(1, m_Loops);
        internal abstract void Startup();
        internal abstract void Goto(float pos, bool wrapped);

        /// <summary>Startup on reaching the time, loops, Yoyo; true when the last loop has ended.</summary>
        internal bool GotoTime(float t)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            float d = Duration;
            int loop = d <= 0 ? int.MaxValue : (int)(t / d);
            float pos = d <= 0 ? 0 : Math.Min(d, t - loop * d);
            bool done = m_Loops >= 0 && loop >= Math.Max(1, m_Loops);
            if (done)
            {
                loop = Math.Max(1, m_Loops) - 1;
                pos = d;
            }
            bool wrapped = loop != m_Loop;
            m_Loop = loop;
            Goto(m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? d - pos : pos, wrapped && m_LoopType == LoopType.Restart);
            return done;
        }

        internal void Rewind()
        {
            m_Loop = 0;
            if (m_Started) Goto(0, true);
        }

        internal virtual bool TargetGone => m_Target is UnityEngine.Object o && o == null;
    }

    public sealed class Tweener : Tween
    {
        internal float m_Duration;
        internal Ease m_Ease = Ease.OutQuad;
        internal Action m_Startup;
        internal Action<float> m_Setter;

        internal override float Duration => m_Duration;
        internal override void Startup() => m_Startup?.Invoke();
        internal override void Goto(float pos, bool wrapped) => m_Setter(Eases.Evaluate(m_Ease, m_Duration <= 0 ? 1 : pos / m_Duration));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween, TweenCallback callback)> m_Items = new List<(float, Tween, TweenCallback)>();
        float m_Duration, m_LastStart, m_LastPos = -1;
        readonly HashSet<Tween> m_Finished = new HashSet<Tween>();

        internal override float Duration => m_Duration;
        internal override void Startup() { }

        internal Sequence Add(Tween t, bool join)
        {
            TweenManager.s_Tweens.Remove(t);
            float start = join ? m_LastStart : m_Duration;
            m_Items.Add((start + t.m_Delay, t, null));
            m_LastStart = start;
            m_Duration = Math.Max(m_Duration, start + t.m_Delay + t.FullDuration);
            return this;
        }

        internal Sequence AddInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }

        internal Sequence AddCallback(TweenCallback callback)
        {
            m_Items.Add((m_Duration, null, callback));
            return this;
        }

        /// <summary>Nested tweens start when the sequence reaches them; callbacks run as their position is passed.</summary>
        internal override void Goto(float pos, bool wrapped)
        {
            if (wrapped)
            {
                Goto(m_Duration, false);
                for (int i = m_Items.Count - 1; i >= 0; i--) m_Items[i].tween?.Rewind();
                m_Finished.Clear();
                m_LastPos = -1;
            }
            foreach ((float start, Tween tween, TweenCallback callback) in m_Items.ToArray())
            {
                if (start > pos) continue;
                if (callback != null)
                {
                    if (start > m_LastPos) callback();
                }
                else if (tween.GotoTime(pos - start) && m_Finished.Add(tween)) tween.m_OnComplete?.Invoke();
            }
            m_LastPos = pos;
        }

        internal override bool TargetGone
        {
            get
            {
                foreach ((float _, Tween tween, TweenCallback _) in m_Items)
                    if (tween != null && tween.TargetGone) return true;
                return false;
            }
        }
    }

    /// <summary>Updates every playing tween once a frame; a tween whose target was destroyed dies without its OnComplete.</summary>
    internal static class TweenManager
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.s_FrameHooks.Add(Update);
            Engine.s_ResetHooks.Add(s_Tweens.Clear);
        }

        internal static T Add<T>(T t) where T : Tween
        {
            s_Tweens.Add(t);
            return t;
        }

        static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.m_Active) continue;
                if (t.TargetGone)
                {
                    Kill(t);
                    continue;
                }
                t.m_Elapsed += Time.deltaTime;
                if (t.m_Elapsed < t.m_Delay || !t.GotoTime(t.m_Elapsed - t.m_Delay)) continue;
                Kill(t);
                t.m_OnComplete?.Invoke();
            }
        }

        internal static void Kill(Tween t, bool complete = false)
        {
            if (t == null || !t.m_Active) return;
            if (complete && t.m_Loops >= 0)
            {
                t.GotoTime(t.FullDuration);
                t.m_OnComplete?.Invoke();
            }
            t.m_Active = false;
            s_Tweens.Remove(t);
        }

        internal static Tweener To(object target, float duration, Action startup, Action<float> setter) =>
            Add(new Tweener { m_Target = target, m_Duration = duration, m_Startup = startup, m_Setter = setter });
    }

    public static class DOTween
    {
        public static Sequence Sequence() => TweenManager.Add(new Sequence());

        /// <summary>Kills the playing tweens of this target (not those nested in sequences).</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.s_Tweens.ToArray())
            {
                // This stub matches only by reference to the tween's target, unlike DOTween, which
                // also kills tweens whose id, set with SetId, equals the argument.
                if (!ReferenceEquals(t.m_Target, targetOrId)) continue;
                TweenManager.Kill(t, complete);
                n++;
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = TweenManager.s_Tweens.ToArray();
            foreach (Tween t in all) TweenManager.Kill(t, complete);
            return all.Length;
        }
    }

    static class Eases
    {
        const double C1 = 1.70158, C2 = C1 * 1.525, C3 = C1 + 1;

        internal static float Evaluate(Ease ease, float x)
        {
            double p = x, q = 1 - x;
            switch (ease)
            {
                case Ease.InSine: return (float)(1 - Math.Cos(p * Math.PI / 2));
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * p) - 1) / 2);
                case Ease.InQuad: return (float)(p * p);
                case Ease.OutQuad: return (float)(1 - q * q);
                case Ease.InOutQuad: return (float)(p < 0.5 ? 2 * p * p : 1 - Math.Pow(-2 * p + 2, 2) / 2);
                case Ease.InCubic: return (float)(p * p * p);
                case Ease.OutCubic: return (float)(1 - q * q * q);
                case Ease.InOutCubic: return (float)(p < 0.5 ? 4 * p * p * p : 1 - Math.Pow(-2 * p + 2, 3) / 2);
                case Ease.InQuart: return (float)Math.Pow(p, 4);
                case Ease.OutQuart: return (float)(1 - Math.Pow(q, 4));
                case Ease.InOutQuart: return (float)(p < 0.5 ? 8 * Math.Pow(p, 4) : 1 - Math.Pow(-2 * p + 2, 4) / 2);
                case Ease.InBack: return (float)(C3 * p * p * p - C1 * p * p);
                case Ease.OutBack: return (float)(1 + C3 * Math.Pow(p - 1, 3) + C1 * Math.Pow(p - 1, 2));
                case Ease.InOutBack:
                    return (float)(p < 0.5
                        ? Math.Pow(2 * p, 2) * ((C2 + 1) * 2 * p - C2) / 2
                        : (Math.Pow(2 * p - 2, 2) * ((C2 + 1) * (p * 2 - 2) + C2) + 2) / 2);
                default: return x;
            }
        }
    }

    sealed class WaitForCompletionInstruction : YieldInstruction
    {
        readonly Tween m_Tween;
        internal WaitForCompletionInstruction(Tween t) { m_Tween = t; }
        // Ends when the tween completes or is killed.
        internal override bool KeepWaiting => m_Tween.m_Active;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // In this stub a Sequence keeps its ease unchanged, unlike DOTween, where SetEase on a
            // Sequence eases the whole sequence's timeline.
            if (t is Tweener tw) tw.m_Ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.m_Loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops;
            t.m_LoopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s.Add(t, false);
        public static Sequence Join(this Sequence s, Tween t) => s.Add(t, true);
        public static Sequence AppendInterval(this Sequence s, float interval) => s.AddInterval(interval);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.AddCallback(callback);
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play on their own; this only hands the tween back.</summary>
        public static T Play<T>(this T t) where T : Tween => t;

        /// <summary>Never runs OnComplete unless complete is true; a null tween is fine.</summary>
        public static void Kill(this Tween t, bool complete = false) => TweenManager.Kill(t, complete);

        public static YieldInstruction WaitForCompletion(this Tween t) => new WaitForCompletionInstruction(t);
    }
}
