using System.Collections;
using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// Cinema borders: Show grows the Top and Bottom bars from nothing to BorderHeight; Hide
    /// shrinks them and then deactivates this object. Runs on unscaled time, so it works while
    /// the game is paused.
    /// </summary>
    public sealed class PanelEffect_4 : MonoBehaviour
    {
        public float BorderHeight = 120;
        public float AnimTime = .5f;
        public RectTransform Top;
        public RectTransform Bottom;
        private Coroutine _anim;

        public void Show()
        {
            gameObject.SetActive(true);
            play(animate(0f, 1f, false));
        }

        /// <summary>
        /// Does nothing while the panel is already hidden.
        /// </summary>
        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                play(animate(1f, 0f, true));
            }
        }

        private void play(IEnumerator anim)
        {
            if (_anim != null)
            {
                StopCoroutine(_anim);
                _anim = null;
            }
            if (gameObject.activeInHierarchy)
            {
                _anim = StartCoroutine(anim);
            }
            else
            {
                // A coroutine cannot run on an inactive object, so jump to the end.
                while (anim.MoveNext())
                {
                }
            }
        }

        private IEnumerator animate(float from, float to, bool deactivate)
        {
            float time = 0f;
            while (time < AnimTime && gameObject.activeInHierarchy)
            {
                // Smoothstep easing: slow at both ends.
                float s = time / AnimTime;
                apply(Mathf.Lerp(from, to, s * s * (3f - 2f * s)));
                yield return null;
                time += Time.unscaledDeltaTime;
            }
            apply(to);
            _anim = null;
            if (deactivate)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// k is 0 with no borders and 1 with full borders.
        /// </summary>
        private void apply(float k)
        {
            setHeight(Top, BorderHeight * k);
            setHeight(Bottom, BorderHeight * k);
        }

        private static void setHeight(RectTransform bar, float height)
        {
            Vector2 size = bar.sizeDelta;
            size.y = height;
            bar.sizeDelta = size;
        }
    }
}
