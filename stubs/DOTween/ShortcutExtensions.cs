// Small working replacement for DOTween's shortcut methods (DG.Tweening) on transforms, UI graphics and sprites.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float e) => a + (b - a) * e;
        static float Lerp(float a, float b, float e) => a + (b - a) * e;

        static Tweener V3(Transform t, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            Vector3 start = default;
            return TweenManager.To(t, duration, () => start = get(), e => set(Lerp(start, end, e)));
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// This stub ignores snapping here and in every other shortcut that takes it, unlike
        /// DOTween, which rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return TweenManager.To(target, duration, () => start = target.position.y, e =>
            {
                Vector3 p = target.position;
                p.y = Lerp(start, endValue, e);
                target.position = p;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) => LocalAxis(target, 0, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) => LocalAxis(target, 1, endValue, duration);

        static Tweener LocalAxis(Transform target, int axis, float endValue, float duration)
        {
            float start = 0;
            return TweenManager.To(target, duration, () => start = axis == 0 ? target.localPosition.x : target.localPosition.y, e =>
            {
                Vector3 p = target.localPosition;
                if (axis == 0) p.x = Lerp(start, endValue, e);
                else p.y = Lerp(start, endValue, e);
                target.localPosition = p;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            V3(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);

        /// <summary>Fast takes the shortest way round; FastBeyond360 turns through every degree asked.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default, end = endValue;
            return TweenManager.To(target, duration, () =>
            {
                start = target.localEulerAngles;
                if (mode == RotateMode.Fast)
                    end = start + new Vector3(Shortest(endValue.x - start.x), Shortest(endValue.y - start.y), Shortest(endValue.z - start.z));
            }, e => target.localEulerAngles = Lerp(start, end, e));
        }

        static float Shortest(float delta)
        {
            delta %= 360;
            return delta > 180 ? delta - 360 : delta < -180 ? delta + 360 : delta;
        }

        /// <summary>Shakes the scale by punch and comes back to the start, less each time by elasticity.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = default;
            Tweener t = TweenManager.To(target, duration, () => start = target.localScale, e =>
            {
                double wave = Math.Sin(e * Math.PI * vibrato) * (1 - e);
                target.localScale = start + punch * (float)(wave < 0 ? wave * elasticity : wave);
            });
            t.m_Ease = Ease.Linear;
            return t;
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration);

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration);

        /// <summary>Moves to the end in numJumps arcs of jumpPower height.</summary>
        static Sequence Jump(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float power, int jumps, float duration)
        {
            Vector3 start = default;
            Tweener t = TweenManager.To(target, duration, () => start = get(), e =>
            {
                double q = e * Math.Max(1, jumps) % 1;
                Vector3 p = Lerp(start, end, e);
                p.y += (float)(4 * power * q * (1 - q));
                set(p);
            });
            t.m_Ease = Ease.Linear;
            return DOTween.Sequence().Append(t);
        }

        // ---- UI ----

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 start = default;
            return TweenManager.To(target, duration, () => start = target.anchoredPosition, e => target.anchoredPosition = start + (endValue - start) * e);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return TweenManager.To(target, duration, () => start = target.anchoredPosition.x,
                e => target.anchoredPosition = new Vector2(Lerp(start, endValue, e), target.anchoredPosition.y));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0;
            return TweenManager.To(target, duration, () => start = target.anchoredPosition.y,
                e => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Lerp(start, endValue, e)));
        }

        /// <summary>Changes only the alpha.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration) => Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) => Fade(target, () => target.color, c => target.color = c, endValue, duration);

        static Tweener Fade(object target, Func<Color> get, Action<Color> set, float end, float duration)
        {
            float start = 0;
            return TweenManager.To(target, duration, () => start = get().a, e =>
            {
                Color c = get();
                c.a = Lerp(start, end, e);
                set(c);
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = default;
            return TweenManager.To(target, duration, () => start = target.color, e => target.color = Color.Lerp(start, endValue, e));
        }

        /// <summary>Types the new text over the old one, a letter at a time.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
        {
            // This stub ignores richTextEnabled, so rich-text tags are typed out letter by letter,
            // unlike DOTween, which keeps such tags whole when it is true.
            string start = "";
            Tweener t = TweenManager.To(target, duration, () => start = target.text ?? "", e =>
            {
                int n = (int)Math.Round(endValue.Length * Math.Clamp(e, 0, 1));
                target.text = endValue.Substring(0, n) + (start.Length > n ? start.Substring(n) : "");
            });
            t.m_Ease = Ease.Linear;
            return t;
        }
    }
}
