using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace EVLARO.Core
{
    /// <summary>
    /// Fading panel: Show fades from StartAlpha to opaque in place; Hide fades back and then
    /// deactivates this object. Input is blocked while it fades. Runs on unscaled time, so it
    /// works while the game is paused.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public sealed class PanelEffect_3 : MonoBehaviour
    {
        public float AnimTime = .25f;
        public CanvasGroup CanvasGroup;
        public GraphicRaycaster CanvasRaycaster;
        public float StartAlpha;
        private Coroutine _anim;

        private void Awake()
        {
            if (CanvasGroup == null)
            {
                CanvasGroup = GetComponent<CanvasGroup>();
            }
        }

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
            setRaycast(false);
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
            setRaycast(true);
            _anim = null;
            if (deactivate)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// k is 0 at the hidden pose and 1 at the shown one.
        /// </summary>
        private void apply(float k)
        {
            CanvasGroup.alpha = Mathf.Lerp(StartAlpha, 1f, k);
        }

        private void setRaycast(bool on)
        {
            if (CanvasRaycaster != null)
            {
                CanvasRaycaster.enabled = on;
            }
            CanvasGroup.blocksRaycasts = on;
        }
    }
}
