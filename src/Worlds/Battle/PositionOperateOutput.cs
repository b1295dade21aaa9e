/*
 * Draws the visible side of a position operation on the instantiated panel. On show-panel it looks
 * up the operation's config, publishes it as PositionOperate.CurrentConfig, centres the range
 * ellipse on the operation's origin, sizes and colours it, turns on the mask and sets the cursor.
 * Hide-panel turns these off and clears the cursor. An out-of-area click switches the cursor to an
 * error mode plus the config's cursor, and an in-area click replays the named effect at the point.
 */
using EVLARO.Core;
using EVLARO.Play;

using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
	public class PositionOperateOutput : IPartOutput
	{
		private BattleWorld _world;
		private PositionOperateComps _comps;

		public PositionOperateOutput(BattleWorld world)
		{
			_world = world;

			// The panel must already be instantiated and named by PositionOperate.loadPanel.
			_comps = GameObject.Find("PositionOperatePanel").GetComponent<PositionOperateComps>();
			_comps.Range.gameObject.SetActive(false);
			_comps.Mask.SetActive(false);
		}

		public void Dispose()
		{
			// The panel came from Addressables.InstantiateAsync, so it is released through
			// Addressables.
			Addressables.ReleaseInstance(_comps.gameObject);
			_comps = null;
			_world = null;
		}

		public void OnEnable()
		{
			addListener();
		}

		public void OnDisable()
		{
			onHidePanel(null);
			removeListener();
		}

		private void addListener()
		{
			_world.Messenger.Add(BattleWorldMsgID.PositionOperate_ShowPanel, onShowPanel);
			_world.Messenger.Add(BattleWorldMsgID.PositionOperate_HidePanel, onHidePanel);
			_world.Messenger.Add(BattleWorldMsgID.PositionOperate_OutArea, onOutArea);
			_world.Messenger.Add(BattleWorldMsgID.PositionOperate_InArea, onInArea);
		}


		private void removeListener()
		{
			_world.Messenger.Remove(BattleWorldMsgID.PositionOperate_ShowPanel, onShowPanel);
			_world.Messenger.Remove(BattleWorldMsgID.PositionOperate_HidePanel, onHidePanel);
			_world.Messenger.Remove(BattleWorldMsgID.PositionOperate_OutArea, onOutArea);
			_world.Messenger.Remove(BattleWorldMsgID.PositionOperate_InArea, onInArea);
		}

		private void onOutArea(object obj)
		{
			Vector3 v = (Vector3)obj;
			CursorCtrl.I.SetPlayID(CursorCtrlMode.Move_Err);
			// The error mode is set first, then the config's own cursor is added on top of it.
			CursorCtrl.I.AddPlayID((CursorCtrlMode)_world.Part<PositionOperate>().CurrentConfig.CursorID);
		}

		private void onInArea(object obj)
		{
			Vector3 v = (Vector3)obj;
			string inArea = _world.Part<PositionOperate>().CurrentConfig.InArea;
			if (!string.IsNullOrEmpty(inArea))
			{
				// InArea names a child of the panel, which is moved to the clicked point.
				Transform vfx = _comps.transform.Find(inArea);
				vfx.position = v;
				// Deactivating and then reactivating restarts the effect even if it is still
				// showing.
				vfx.gameObject.SetActive(false);
				vfx.gameObject.SetActive(true);
			}
		}

		private void onHidePanel(object obj)
		{
			_comps.Range.gameObject.SetActive(false);
			_comps.Mask.SetActive(false);
			CursorCtrl.I.Clear();
		}

		private void onShowPanel(object obj)
		{
			IPositionOperate operate = obj as IPositionOperate;
			showOperatePanel(operate);
		}

		private void showOperatePanel(IPositionOperate operate)
		{
			PositionOperateConfig config = GlobalConfig.PositionOperateConfigs[operate.OperateId];
			if (config == null)
				Debug.LogError(string.Format("{0}位置操作配置为空", operate.OperateId));
			// Both input and output read this config while the operation is active.
			_world.Part<PositionOperate>().CurrentConfig = config;

			_comps.Range.rectTransform.position = operate.OriginPoint;

			_comps.Mask.SetActive(true);

			CursorCtrl.I.SetPlayID((CursorCtrlMode)config.CursorID);

			float diameter = operate.MovingRange * 2;
			diameter = diameter == 0 ? 4000 : diameter;

			_comps.Range.gameObject.SetActive(true);
			// Uses the same size as the input's hit test: range 0 gives a width of 4000 and a
			// height of 4000 / W_H.
			_comps.Range.rectTransform.sizeDelta = new Vector2(diameter, diameter / EllipseCollider2D.W_H);
			_comps.Range.color = config.Color.ToColor();
		}

		public void LogicUpdate()
		{
		}
	}
}
