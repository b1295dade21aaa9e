/*
 * Gives an image button drum-style cursor feedback. Entering sets the DrumUp cursor, pressing sets
 * DrumDown and plays a sound, releasing returns to DrumUp, and leaving clears the cursor. Feedback
 * applies only if the cursor was visible on entry, and losing app focus is handled as a pointer
 * exit.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Worlds.Battle
{
	public class StartSoldierBuildComp : MonoBehaviour,
		IPointerEnterHandler,
		IPointerExitHandler,
		IPointerDownHandler,
		IPointerUpHandler
	{
		private bool _canOperate;

		private void Awake()
		{
			// Pointer hits on pixels with alpha below 0.1 are ignored, so only the visible shape
			// reacts.
			this.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.1f;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (_canOperate)
			{
				CursorCtrl.I.SetPlayID(CursorCtrlMode.DrumDown);
				AudioManagerSource.I.PlayAsync("SFX_War_14");
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			this._canOperate = Cursor.visible;
			if (_canOperate)
			{
				CursorCtrl.I.SetPlayID(CursorCtrlMode.DrumUp);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (_canOperate)
			{
				CursorCtrl.I.Clear();
			}
			// Reset after clearing, so a press or release after leaving gives no feedback until
			// the pointer enters again.
			_canOperate = false;
		}
		private void OnApplicationFocus(bool focusStatus)
		{
			if (focusStatus == false)
			{
				OnPointerExit(null);
			}
		}
		public void OnPointerUp(PointerEventData eventData)
		{
			if (_canOperate)
			{
				CursorCtrl.I.SetPlayID(CursorCtrlMode.DrumUp);
			}

		}
	}
}
