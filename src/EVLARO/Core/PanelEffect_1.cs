using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace EVLARO.Core
{
    /// <summary>
    /// Pop-up panel: Show slides Panel in from MoveOffset below its place while fading from
    /// StartAlpha to opaque; Hide plays it backwards and then deactivates this object. Input is
    /// blocked while it moves. Runs on unscaled time, so it works while the game is paused.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public sealed class PanelEffect_1 : MonoBehaviour
    {
        public float MoveOffset = -100;
        public float AnimTime = .25f;
        public CanvasGroup CanvasGroup;
        public GraphicRaycaster CanvasRaycaster;
        public Transform Panel;
        public float StartAlpha;
        private Vector3 _panelPos;
        private Coroutine _anim;

        private void Awake()
        {
            if (CanvasGroup == null)
            {
                CanvasGroup = GetComponent<CanvasGroup>();
            }
            _panelPos = Panel.localPosition;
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
            Panel.localPosition = _panelPos + new Vector3(0f, MoveOffset * (1f - k), 0f);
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
