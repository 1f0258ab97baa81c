// Stand-in for DOTween's UI shortcut methods (DG.Tweening.ShortcutExtensions46: Graphic, CanvasGroup, RectTransform).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => DOTween.Value(target, duration, () => target.color.a,
                v => { Color c = target.color; c.a = v; target.color = c; }, endValue, Lerp.Float);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Value(target, duration, () => target.alpha, v => target.alpha = v, endValue, Lerp.Float);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.Value(target, duration, () => target.anchoredPosition,
                v => target.anchoredPosition = ShortcutExtensions.Snap(v, snapping), endValue, Lerp.Vec2);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => DOTween.Value(target, duration, () => target.anchoredPosition.y,
                v => { Vector2 p = target.anchoredPosition; p.y = ShortcutExtensions.Snap(v, snapping); target.anchoredPosition = p; },
                endValue, Lerp.Float);
    }
}
