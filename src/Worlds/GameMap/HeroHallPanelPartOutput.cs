/*
 * Shows the hero hall panel: the hero list, the chosen hero's stats, its talent rows and skill tip
 * boxes. The panel is found once and hidden, and its handlers are attached to the world messenger
 * only while the output is enabled. Opening the panel sets the static
 * HeroHallPanelPart.SoldierType and soldierConfig, fills the hero rows, then calls resetAll.
 * Viewing another hero replaces both values and calls resetAll again, which reads them. Closing
 * clears the new-unlock list, saves the record if that list was non-empty, and broadcasts messages
 * that the main panel output handles.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle;

namespace Worlds.GameMap
{
    public class HeroHallPanelPartOutput : IPartOutput
    {
        GameMapWorld _world;
        HeroHallPanelPartComps _comps;
        /// <summary>
        /// Base soldier config for the hero being shown, set on open and on view; resetAll only
        /// reads a JSON copy of it, so changes made while applying the hero record never reach this
        /// object.
        /// </summary>
        SoldierConfig soldierConfig;
        HeroHallPanelHeroItemComp[] heroItemComps;

        string SoldierType = "";
        /// <summary>
        /// Hero passed to the last onHeroHall_View; onHeroHall_Select reads its SoldierType, so a
        /// view has to come before a select.
        /// </summary>
        public HeroConfig config;
        public HeroHallPanelPartOutput(GameMapWorld world)
        {
            _world = world;
            // GameObject.Find only returns active objects, so the panel must be active in the
            // scene when this runs; the next line hides it right away.
            _comps = GameObject.Find("HeroHallPartPanel").GetComponent<HeroHallPanelPartComps>();
            _comps.gameObject.SetActive(false);
            // The tip box starts hidden; pointer enter and item click show it, pointer exit hides
            // it.
            _comps.TipBox.SetActive(false);
            // One item comp per hero row (the panel is hidden by now, hence inactive ones too);
            // InitHeroList fills them in order, so there must be at least as many as there are
            // hero configs.
            heroItemComps = _comps.HeroItemRows.GetComponentsInChildren<HeroHallPanelHeroItemComp>(true);
        }

        public void Dispose()
        {
            _world = null;
        }


        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }
        /// <summary>
        /// Each Add here has a matching Remove in removeListener. The OnBackKey handler is not in
        /// this pair: it is added when the panel opens and removed in onTalent_Close.
        /// </summary>
        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.OpenHeroPanel, onOpenHeroPanel);
            _world.Messenger.Add(GameMapWorldMsgID.PointerEnterHeroItem, onPointerEnterHeroItem);
            _world.Messenger.Add(GameMapWorldMsgID.PointerExitTHeroItem, onPointerExitHeroItem);
            _world.Messenger.Add(GameMapWorldMsgID.HeroHall_Select, onHeroHall_Select);
            _world.Messenger.Add(GameMapWorldMsgID.ClickHeroItem, onClickHeroItem);
            _world.Messenger.Add(GameMapWorldMsgID.ResetHeroPoint, onResetPoint);
            _world.Messenger.Add(GameMapWorldMsgID.HeroHall_Close, onTalent_Close);
            _world.Messenger.Add(GameMapWorldMsgID.HeroHall_View, onHeroHall_View);
        }
        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.OpenHeroPanel, onOpenHeroPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.PointerEnterHeroItem, onPointerEnterHeroItem);
            _world.Messenger.Remove(GameMapWorldMsgID.PointerExitTHeroItem, onPointerExitHeroItem);
            _world.Messenger.Remove(GameMapWorldMsgID.HeroHall_Select, onHeroHall_Select);

            _world.Messenger.Remove(GameMapWorldMsgID.ClickHeroItem, onClickHeroItem);
            _world.Messenger.Remove(GameMapWorldMsgID.ResetHeroPoint, onResetPoint);
            _world.Messenger.Remove(GameMapWorldMsgID.HeroHall_Close, onTalent_Close);
            _world.Messenger.Remove(GameMapWorldMsgID.HeroHall_View, onHeroHall_View);
        }
        private void onHeroHall_Select(object obj)
        {
            // Swaps the select button for the in-use text and makes the viewed hero the current
            // one.
            _comps.SelectHero.gameObject.SetActive(false);
            _comps.gUseText.SetActive(true);
            _world.MapData.CurrentHero = config.SoldierType;
        }
        private void onHeroHall_View(object obj)
        {
            // The select button is shown only when the viewed hero is not the current hero and is
            // unlocked; otherwise the in-use or unlock text shows instead.
            bool active = false;
            config = obj as HeroConfig;
            // Writes the shared static type that InitHeroList and resetAll read, so the resetAll
            // call below draws this hero.
            HeroHallPanelPart.SoldierType = config.SoldierType;
            // The soldier type must be a key of SoldierConfigs, because the dictionary indexer
            // throws KeyNotFoundException for a missing key.
            soldierConfig = GlobalConfig.SoldierConfigs[config.SoldierType];
            if (HeroHallPanelPart.SoldierType != _world.MapData.CurrentHero)
            {
                active = true;
            }
            // A hero counts as unlocked when some scene record's SceneID equals the hero's UnLock
            // value.
            if (_world.MapData.MapSceneDatas.Exists(s => s.SceneID == config.UnLock))
            {
                _comps.gUseText.GetComponent<Text>().text = MultiLanguage.ToCL(((int)MultiLanguageKeyID.HeroHall_Select).ToString());
            }
            else
            {
                active = false;
                // The unlock hint is the localized template with each "*" replaced by
                // DisplayUnLock.
                _comps.gUseText.GetComponent<Text>().text = MultiLanguage.ToCL(((int)MultiLanguageKeyID.HeroHall_Unlock).ToString()).Replace("*", config.DisplayUnLock);
            }
            _comps.SelectHero.gameObject.SetActive(active);
            _comps.gUseText.SetActive(!active);
            AddressablesHelper.SetSpritePath(_comps.heroIcon, "ArtResources/Icons/" + config.ShowIcon + ".png");
            resetAll(_world.MapData);
        }
        private void onTalent_Close(object obj)
        {
            _comps.PanelEffect.Hide();
            // The record is cleared and saved only when new-unlock entries exist, so closing
            // without new heroes skips the save.
            if (_world.MapData.NewUnlockHero.Count > 0)
            {
                _world.MapData.NewUnlockHero.Clear();
                GameRecordDatas.Save();
            }
            // FixHeroPoint lets the main panel refresh its hero point badge and icon, and
            // MainUIMaskClose hides its mask background and updates its new-hero dot from the list
            // cleared above.
            _world.Messenger.Broadcast(GameMapWorldMsgID.FixHeroPoint);
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskClose);

        }
        private void onResetPoint(object obj)
        {
            resetAll(_world.MapData);
        }
        private void onClickHeroItem(object obj)
        {
            resetAll(_world.MapData);
            HeroTalentConfig config = obj as HeroTalentConfig;
            _comps.TipBox.SetActive(true);
            int index = 0;
            // Maps the talent Index to a skill level: 0, 1 and 2 become 1, 2 and 3, and 3 or more
            // stay as they are, so Index 2 and Index 3 both ask for level 3.
            if (config.Index < 3)
            {
                index = config.Index + 1;
            }
            else
            {
                index = config.Index;
            }
            SkillConfig skillConfig = GlobalConfig.GetSkillConfig(config.Skill, index);
            _comps.TipText_Title.text = MultiLanguage.ToCL(skillConfig.TargetName);
            _comps.TipText_Content.text = MultiLanguage.ToCL(skillConfig.SkillDes);
        }

        private void onPointerExitHeroItem(object obj)
        {
            _comps.TipBox.SetActive(false);
        }

        private void onPointerEnterHeroItem(object obj)
        {
            HeroHallItemComp comp = obj as HeroHallItemComp;
            _comps.TipBox.SetActive(true);
            // Unlike onClickHeroItem, this uses the talent's Index unchanged and takes the tip
            // text from the talent config's SkillDes, not from the skill config.
            SkillConfig skillConfig = GlobalConfig.GetSkillConfig(comp.Config.Skill, comp.Config.Index);
            _comps.TipText_Title.text =MultiLanguage.ToCL(skillConfig.TargetName);
            _comps.TipText_Content.text = MultiLanguage.ToCL(comp.Config.SkillDes);
            // Places the tip box at the item's world position, moved by -50 on x and 15 on y.
            _comps.TipBox.transform.position = comp.transform.position + new Vector3(-50, 15, 0);

            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_UI_03");
        }
        private void onOpenHeroPanel(object obj)
        {
            _comps.PanelEffect.Show();
            GameRecordData data = obj as GameRecordData;
            // SoldierType is taken from the record's current hero only while it is still null, so
            // reopening the panel shows the hero viewed last.
            if (HeroHallPanelPart.SoldierType == null)
            {
                HeroHallPanelPart.SoldierType = data.CurrentHero;
            }
            // soldierConfig must be set before resetAll, because resetAll copies it.
            soldierConfig = GlobalConfig.SoldierConfigs[HeroHallPanelPart.SoldierType];
            InitHeroList();
            resetAll(data);
            // onBackKey runs the same close path as HeroHall_Close, and that path removes this
            // registration again.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 10);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_UI_12");
        }
        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onTalent_Close(null);
        }


        private void InitHeroList()
        {
            int index = 0;
            // Rows are filled in the dictionary's enumeration order. A row is marked when its
            // hero's soldier type equals the shared SoldierType.
            foreach (var item in GlobalConfig.HeroConfigs)
            {
                heroItemComps[index].Init(item.Value, item.Value.SoldierType == HeroHallPanelPart.SoldierType);
                index++;
            }
            HeroConfig heroConfig = GlobalConfig.HeroConfigs[HeroHallPanelPart.SoldierType];
            AddressablesHelper.SetSpritePath(_comps.heroIcon, "ArtResources/Icons/" + heroConfig.ShowIcon + ".png");
        }
        private void resetAll(GameRecordData data)
        {
            string soldierType = HeroHallPanelPart.SoldierType;
            // A JSON round trip gives a separate copy, which Hero.GetHeroConfig then combines with
            // the hero's record.
            var _SoldierConfig = JsonUtility.FromJson<SoldierConfig>(JsonUtility.ToJson(soldierConfig));
            var heroRecord = data.GetHeroRecord(soldierType);
             _SoldierConfig = Hero.GetHeroConfig(_SoldierConfig, heroRecord);
            var surplusPoint = _world.Part<HeroHallPanelPart>().GetSurplusPoint(soldierType);
            // The reset button shows when surplusPoint is below heroRecord.Count, and the
            // placeholder shows otherwise; for example, 2 against 5 shows the button.
            _comps.gResetHide.SetActive(surplusPoint >= heroRecord.Count);
            _comps.ResetPoint.gameObject.SetActive(surplusPoint < heroRecord.Count);

            _comps.heroName.text = MultiLanguage.ToCL(GlobalConfig.SoldierConfigs[soldierType].Name);
            _comps.heroDesc.text = MultiLanguage.ToCL(GlobalConfig.HeroConfigs[soldierType].Desc);
            _comps.heroLv.text = string.Format("LV.{0}", heroRecord.Level);

            //1-10
            if (heroRecord.Level <10)
            {
                // Level must be at least 1, because Level-1 indexes Score2Level. Example: Level 3,
                // LvScore 40 and Score2Level[2] = 100 give a fill of 0.4.
                _comps.heroLvSlider.fillAmount = heroRecord.LvScore * 1.0f / heroRecord.Score2Level[heroRecord.Level-1];
            }
            else {
                _comps.heroLvSlider.fillAmount = 1;
            }
   

            ResistanceType power = _SoldierConfig.ResistanceType;
            _comps.hpText.text = _SoldierConfig.BaseHP[0].ToString();
            _comps.power_m.SetActive(power == ResistanceType.Magic);
            _comps.power_p.SetActive(power == ResistanceType.Physics);
            // Uses NearPower when its x is positive and FarPower otherwise; for example, NearPower
            // (0,0) with FarPower (8,12) shows "8-12".
            var powerRange = _SoldierConfig.NearPower.x > 0 ? _SoldierConfig.NearPower : _SoldierConfig.FarPower;
            _comps.power_pText.text = string.Format("{0}-{1}", powerRange[0], powerRange[1]);
            // The magic damage text always shows FarPower.
            _comps.power_mText.text = string.Format("{0}-{1}", _SoldierConfig.FarPower[0], _SoldierConfig.FarPower[1]);
            _comps.Armor_p.SetActive(power == ResistanceType.Physics);
            _comps.Armor_m.SetActive(power == ResistanceType.Magic);
            _comps.rrmorText.text =MultiLanguage.ToCL(EncyclopediaPart.ArmorName(_SoldierConfig.Resistance));
            _comps.reLiveText.text = GlobalConfig.HeroConfigs[soldierType].ReliveCd.ToString();
            _comps.TotalPoint.text = surplusPoint.ToString();
            // Each child of HeroPointRows is one talent row, so TalentTree needs at least
            // childCount entries. For row j the code looks up tier j+1 at one level past the
            // claimed level. State 2 means the points left cover the next level's Stars; otherwise
            // the state stays 0.
            for (int  j = 0; j < _comps.HeroPointRows.childCount; j++)
            {
                int treeLevel = heroRecord.TalentTree[j];//已经领取的天赋等级
                int pos = j + 1;
                // Example: claimed level 1 with 2 points left and a level-2 Stars of 2 gives state
                // 2; with 1 point left it stays 0.
                int i = treeLevel + 1;//要预览的树等级
                int state = 0;
                var heroConfig = _world.Part<HeroHallPanelPart>()[soldierType,pos,i];
                if (heroConfig != null)
                {
                    int wantStart = heroConfig.Stars;
                    if (i <= treeLevel)
                    {
                        state = 1;
                    }
                    else if (i == treeLevel + 1 && surplusPoint >= wantStart)
                    {
                        state = 2;
                    }

                }
                // Past level 3 the row is fully claimed, so it shows the level-3 config with state
                // 1; claimed level 3 gives i = 4 here.
                if (i > 3)
                {
                    heroConfig = _world.Part<HeroHallPanelPart>()[soldierType, pos, 3];
                    state = 1;
                }




                // The item gets i, the next level, which is 4 for a full row.
                _comps.HeroPointRows.GetChild(j).GetComponent<HeroHallItemComp>().Init(state, i, heroConfig, _world);
            }
        }

        public void LogicUpdate()
        {
           
        }

        /// <summary>
        /// Buckets a relive time into a key: (0,20] gives Dead1, (20,25] gives Dead2, (25,40] gives
        /// Dead3 and above 40 gives Dead4. For example, 22 gives Dead2, and zero or below returns
        /// null. The key comes back as the numeric text of the key id, the same form this class
        /// passes to MultiLanguage.ToCL.
        /// </summary>
        public static string ReLiveName(float reliveCd)
        {
            string name = null;
            if (reliveCd > 0 && reliveCd <= 20)
            {
                name = ((int)MultiLanguageKeyID.HeroHall_Dead1).ToString();
            }
            else if (reliveCd > 20 && reliveCd <= 25)
            {
                name = ((int)MultiLanguageKeyID.HeroHall_Dead2).ToString();
            }
            else if (reliveCd > 25 && reliveCd <= 40)
            {
                name = ((int)MultiLanguageKeyID.HeroHall_Dead3).ToString();
            }
            else if (reliveCd > 40)
            {
                name = ((int)MultiLanguageKeyID.HeroHall_Dead4).ToString();
            }
            return name;
        }

      
        
    }
}
