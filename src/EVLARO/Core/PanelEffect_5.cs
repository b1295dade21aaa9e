/*
 * Shows a panel by activating it and hides it by deactivating it one frame later. After hiding, it
 * broadcasts MainUIMaskClose through the given world's Messenger when one is passed, and sets the
 * main camera's Volume weight to zero.
 */
using Worlds.GameMap;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
namespace EVLARO.Core
{
    [RequireComponent(typeof(CanvasGroup))]
    public sealed class PanelEffect_5 : MonoBehaviour
    {
        public float MoveOffset = -100;
        public float AnimTime = .25f;
        public CanvasGroup CanvasGroup;
        public GraphicRaycaster CanvasRaycaster;
        public Transform Panel;
        public float StartAlpha;
        private float old_y;
        private void Awake()
        {
            // Stores the panel's height as a fraction of screen height, so y 540 on a 1080-pixel
            // screen gives 0.5. Panel must be assigned before Awake reads it.
            this.old_y = this.Panel.position.y/Screen.height;
        }
        private float ShowTime;
        public void Show()
        {
            this.gameObject.SetActive(true);
        }
        public void Hide(GameMapWorld _world = null)
        {
            // A coroutine cannot start on an inactive object, so hiding an already hidden panel
            // does nothing, including no broadcast and no camera change.
            if (this.gameObject.activeSelf)
            {
                StartCoroutine(this.hideAnim(_world));
            }
        }
        private IEnumerator showAnim()
        {
            yield return null;
        }
        private IEnumerator hideAnim(GameMapWorld _world)
        {
            yield return null;
                // The lines after this still run, since they execute in the same resume step.
                // Camera.main must carry a Volume component.
                this.gameObject.SetActive(false);
            if (_world != null)
            {
                _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskClose, null);
            }
            Camera.main.GetComponent<Volume>().weight = 0f;
        }
    }
}
