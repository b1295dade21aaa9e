/*
 * Fades a UI group: it starts at ExitAlpha, rises to EnterAlpha while the pointer is over it and
 * falls back on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Worlds.Battle.ManualSoldierBuild
{
    [RequireComponent(typeof(CanvasGroup))]
    public class PathListGroup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private CanvasGroup _canvasGroup;

        public float EnterAlpha = 0.5f;
        public float ExitAlpha = 0.2f;

        private void Awake()
        {
            // RequireComponent guarantees the CanvasGroup exists, so Awake can fetch it and apply
            // the faded alpha at once.
            _canvasGroup = this.GetComponent<CanvasGroup>();
            _canvasGroup.alpha = this.ExitAlpha;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _canvasGroup.alpha = this.EnterAlpha;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _canvasGroup.alpha = this.ExitAlpha;
        }
    }
}
