/*
 * Output half of the new-tip part, driven by battle messages. Score_UnlockSoldier adds a clickable
 * entry to the tip list for the matching encyclopedia config. Clicking that entry sends
 * NewTip_ShowSoldierBox, which fills and shows the detail box, pauses the game and takes the back
 * key. Hiding the box through the close button or the back key reverses those steps and unpauses.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Worlds.GameMap;

namespace Worlds.Battle
{
	public class NewTipPartOutput : IPartOutput
	{
		private BattleWorld _world;
		private NewTipPanelComps _comps;
		public NewTipPartOutput(BattleWorld world)
		{
			this._world = world;

			// The box and both flags start hidden; entries are clones of SoldierComps.Flag, so
			// they start inactive until NewTipListItemSoldierComp activates them after the icon
			// loads.
			this._comps = GameObject.Find("NewTipPartPanel").GetComponent<NewTipPanelComps>();
			this._comps.SoldierComps.Box.SetActive(false);
			this._comps.SoldierComps.Flag.SetActive(false);
			this._comps.OtherComps.Flag.SetActive(false);
		}

		public void Dispose()
		{
			// Destroys the whole panel, so nothing in this part may use it afterwards.
			GameObject.Destroy(this._comps.gameObject);
			this._comps = null;
			this._world = null;

		}
		public void OnEnable()
		{
			this.addListener();
			this.onShow();
		}
		public void OnDisable()
		{
			this.removeListener();
			this.onHide();
		}




		private void addListener()
		{
			_world.Messenger.Add(BattleWorldMsgID.Score_UnlockSoldier, onUnlockSoldier);
			_world.Messenger.Add(BattleWorldMsgID.NewTip_ShowSoldierBox, onShowSoldierBox);
			_world.Messenger.Add(BattleWorldMsgID.NewTip_HideSoldierBox, onHideSoldierBox);
		}
		private void removeListener()
		{
			_world.Messenger.Remove(BattleWorldMsgID.Score_UnlockSoldier, onUnlockSoldier);
			_world.Messenger.Remove(BattleWorldMsgID.NewTip_ShowSoldierBox, onShowSoldierBox);
			_world.Messenger.Remove(BattleWorldMsgID.NewTip_HideSoldierBox, onHideSoldierBox);

		}

		private void onHide()
		{
			this._comps.gameObject.SetActive(false);
		}

		private void onShow()
		{
			this._comps.gameObject.SetActive(true);
		}



		private void onHideSoldierBox(object obj)
		{
			this._comps.SoldierComps.Box.SetActive(false);
			this._world.Messenger.Broadcast(BattleWorldMsgID.GameUnpause, null);
			// Drops the back-key handler added when the box was shown, so the back key closes the
			// box only while it is open.
			this._world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onBackKey);
			AudioManagerSource.I.PlayAsync("SFX_War_03");
		}

		private void onShowSoldierBox(object obj)
		{
			EncyclopediaSoldierConfig config = obj as EncyclopediaSoldierConfig;

			AddressablesHelper.SetSpritePath(this._comps.SoldierComps.Icon, $"ArtResources/Icons/{config.SummaryIcon}.png");
			this._comps.SoldierComps.Name.text = config.Name.ToCL();
			this._comps.SoldierComps.Summary.text = config.SummaryText.ToCL();
			StringBuilder sb = new StringBuilder();
			// The null check sits in the loop condition, so a missing Appraisal leaves Info empty.
			// With two localized lines A and B, Info becomes "*A", a newline, then "*B", because
			// TrimEnd drops the trailing newline.
			for (int i = 0; config.Appraisal != null && i < config.Appraisal.Length; i++)
			{
				sb.AppendLine("*" + config.Appraisal[i].ToCL());
			}
			this._comps.SoldierComps.Info.text = sb.ToString().TrimEnd();
			this._comps.SoldierComps.Box.SetActive(true);
			_world.Messenger.Broadcast(BattleWorldMsgID.GamePause, null);
			// Uses the same priority 10 that CartoonComp and TowerTipComp use for their back-key
			// handlers.
			_world.Messenger.Add(BattleWorldMsgID.OnBackKey, onBackKey, 10);
		}

		private void onUnlockSoldier(object obj)
		{
			string soldierID = obj as string;
			// Only soldiers with an encyclopedia entry whose SoldierType equals the ID get a tip;
			// any other ID is ignored.
			EncyclopediaSoldierConfig config = Array.Find(GlobalConfig.EncyclopediaSoldierConfigs, esc => esc.SoldierType == soldierID);
			if (config == null)
			{
				return;
			}
			var comp = GameObject.Instantiate(this._comps.SoldierComps.Flag, this._comps.List).GetComponent<NewTipListItemSoldierComp>();
			comp.Init(config);

			AudioManagerSource.I.PlayAsync("SFX_War_01");
		}

		private void onBackKey(object obj)
		{
			this._world.Messenger.Abort(BattleWorldMsgID.OnBackKey);
			this.onHideSoldierBox(null);
		}


		public void LogicUpdate()
		{
		}
	}
}
