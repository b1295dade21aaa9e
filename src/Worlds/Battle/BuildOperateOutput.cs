/*
 * Drives the battle's tower-operation panel as a world output part. The constructor finds the
 * "BuildOperatePanel" scene object and hides its panel, range ring and item template. OnEnable
 * subscribes to ShowPanel and to several messages that close the panel. A ShowPanel message
 * carries the IBuildOperate target: onShowPanel subscribes to item hover messages, fetches the
 * configs for the tower's type and level, and lays out one BuildOperateItemComp per config.
 * Hovering an item shows the range ring, preview sprite and tip panel, and onHidePanel
 * unsubscribes the hover messages and clears all of it. _buildOperate holds the current target and
 * is null while the panel is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using EVLARO.Play;
using EVLARO.Core;
using System;

namespace Worlds.Battle
{
    public class BuildOperateOutput : IPartOutput
    {
        BattleWorld _world;
        BuildOperateComps _comps;
        /// <summary>
        /// The target currently shown; set by onShowPanel and cleared by onHidePanel.
        /// </summary>
        IBuildOperate _buildOperate;

        public BuildOperateOutput(BattleWorld world)
        {
            _world = world;
            // GameObject.Find returns null when no active object has this name, so GetComponent
            // then throws.
            _comps = GameObject.Find("BuildOperatePanel").GetComponent<BuildOperateComps>();
            _comps.Panel.gameObject.SetActive(false);
            _comps.Range.gameObject.SetActive(false);
            _comps.Node.SetActive(false);
        }

        public void Dispose()
        {
            // Releases the panel through Addressables.ReleaseInstance, which applies to objects
            // instantiated through Addressables.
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
            // onHidePanel also calls OnHide on the same target, so the target receives OnHide
            // twice here.
            _buildOperate?.OnHide();
            onHidePanel(null);
            removeListener();
        }
        void addListener()
        {
            // Every subscription here has a matching Remove in removeListener, and every message
            // except ShowPanel closes the panel.
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_ShowPanel, onShowPanel);
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_HidePanel, onHidePanel);
            _world.Messenger.Add(BattleWorldMsgID.PositionOperate_ShowPanel, onHidePanel);
            _world.Messenger.Add(BattleWorldMsgID.ShowGameOverPanel, onHidePanel);
            _world.Messenger.Add(BattleWorldMsgID.Setting_ShowPanel, onHidePanel);
        }
        void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_ShowPanel, onShowPanel);
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_HidePanel, onHidePanel);
            _world.Messenger.Remove(BattleWorldMsgID.PositionOperate_ShowPanel, onHidePanel);
            _world.Messenger.Remove(BattleWorldMsgID.ShowGameOverPanel, onHidePanel);
            _world.Messenger.Remove(BattleWorldMsgID.Setting_ShowPanel, onHidePanel);

        }
        void onExitItem(object obj)
        {
            // Clears the range ring, the tips and the preview that onEnterItem may have shown.
            _comps.Range.gameObject.SetActive(false);
            hideTip();
            _comps.Preview.gameObject.SetActive(false);

        }
        void onEnterItem(object obj)
        {
            // Hover messages carry the item's BuildOperateConfig; a locked item shows nothing.
            BuildOperateConfig config = obj as BuildOperateConfig;
            if (GeneralTowerBehaviour.GetBuildLock(config, _world))
            {
                return;
            }

            TowerInfo currentInfo = _buildOperate.TowerBase.GetTowerInfo();


            // The ring is drawn only when the option changes the range. For example, a current
            // range of 100 and an option range of 120 give diameters 200 and 240, so the ring is
            // shown; equal ranges hide it.
            float tardiam = _buildOperate.ItemRange(config) * 2;
            if (tardiam > 0 && currentInfo.Range * 2 != tardiam)
            {
                _comps.Range.transform.position = _comps.Panel.transform.position;
                // Dividing the height by EllipseCollider2D.W_H turns the circle into the ellipse
                // proportion.
                _comps.Range.sizeDelta = new Vector2(tardiam, tardiam / EllipseCollider2D.W_H);
                _comps.Range.gameObject.SetActive(true);
                _comps.Range.GetComponent<Image>().color = config.RangeColor.ToColor();
            }
            else
            {
                _comps.Range.gameObject.SetActive(false);
            }

            showTip(config, _comps.Panel.transform.position);


            // The preview sprite appears only when the config names one, centred on the panel.
            if (!string.IsNullOrEmpty(config.Preview))
            {
                _comps.Preview.rectTransform.position=_comps.Panel.transform.position;
                _comps.Preview.gameObject.SetActive(true);
                _comps.Preview.sprite = _world.Part<DataManager>().GetBuildOperateSprite(config.Preview);
            }
        }
        void onHidePanel(object obj)
        {
            // Unsubscribing the hover messages means items that stay under the pointer cannot
            // redraw tips. The argument is ignored, which lets any closing message use this
            // handler.
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_EnterItem, onEnterItem);
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_ExitItem, onExitItem);

            _comps.Mask.SetActive(false);
            _comps.Node.SetActive(false);
            _comps.PanelEffect.Hide();
            _comps.Range.gameObject.SetActive(false);
            hideTip();
            _comps.Preview.gameObject.SetActive(false);


            _buildOperate?.OnHide();
            _buildOperate = null;
            _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_Hide);
        }
        void onShowPanel(object obj)
        {
            // Hiding the previous target first lets one tower's panel replace another's without a
            // hide message in between.
            _buildOperate?.OnHide();
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_EnterItem, onEnterItem);
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_ExitItem, onExitItem);
            _buildOperate = obj as IBuildOperate;
            // The BuildOperate part is indexed by tower type and level to get that tower's
            // options.
            BuildOperateConfig[] configs = _world.Part<BuildOperate>()[_buildOperate.TowerType, _buildOperate.TowerLevel];
            showOperatePanel(configs, _buildOperate);
            // A tower level above 0 shows the tower's info panel; level 0 hides it.
            if (_buildOperate.TowerLevel > 0)
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_ShowTower, _buildOperate.TowerBase);
            }
            else
            {
                _world.Messenger.Broadcast(BattleWorldMsgID.SoldierInfo_Hide);
            }

        }
        void showOperatePanel(BuildOperateConfig[] configs, IBuildOperate buildOperate)
        {
            // With no configs, the item container is hidden, a message is logged, and the panel is
            // left unplaced.
            bool showPanel = configs.Length > 0;
            _comps.Items.gameObject.SetActive(showPanel);
            if (!showPanel)
            {
                Debug.Log($"无操作UI配置 {buildOperate.TowerType}_{buildOperate.TowerLevel}");
                return;
            }
            _comps.Panel.transform.position = buildOperate.TowerPosition;
            _comps.PanelEffect.Show();
            // All slots are hidden first, so slots without a config in this set stay hidden.
            foreach (Transform go in _comps.Items)
            {
                go.gameObject.SetActive(false);
            }
            foreach (BuildOperateConfig c in configs)
            {
                // The config's Position is the slot's child index. A slot's first child is reused;
                // an empty slot receives a clone of the inactive Node template, which is
                // activated.
                Transform parent = _comps.Items.GetChild(c.Position);
                BuildOperateItemComp item = null;
                if (parent.childCount == 0)
                {
                    item = UnityEngine.Object.Instantiate(_comps.Node, parent).GetComponent<BuildOperateItemComp>();
                    item.transform.localPosition = Vector3.zero;
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item = parent.GetChild(0).GetComponent<BuildOperateItemComp>();
                }
                item.Init(c, buildOperate);

                parent.gameObject.SetActive(true);
            }
        }

        public void LogicUpdate()
        {

        }
        void hideTip()
        {
            _comps.Tip_Bottom.Panel.SetActive(false);
            _comps.Tip_Top.Panel.SetActive(false);
        }
        //显示提示
        void showTip(BuildOperateConfig itemConfig, Vector3 pos)
        {
            // Fills the top or bottom tip panel for a hovered option: a title, a body from
            // Tip_Info or sell text, and the stat rows listed in Tip_Fields.
            if (_buildOperate == null)
            {
                return;
            }
            BattleWorldMsgID operateID = itemConfig.OperateID;
            // Options without Tip_Info get no tip, except sell, which builds its text from
            // localisation keys.
            if (operateID != BattleWorldMsgID.BuildOperate_BuilderSell && itemConfig.Tip_Info == null)
            {
                return;//没有配置提示信息
            }
            int currentLv = _buildOperate.GetStrengthen(itemConfig);
            // Only LevelUp indexes Tip_Info by strengthen level; every other operation uses entry
            // 0.
            if (operateID != BattleWorldMsgID.BuildOperate_LevelUp) currentLv = 0;
            int maxLv = itemConfig.Price.Length - 1;
            if (operateID == BattleWorldMsgID.PositionOperate_ShowPanel)
            {
                return;
            }
            // At the last priced level there is nothing further to describe; for example, a Price
            // length of 3 with strengthen 2 hides both tips.
            if (operateID == BattleWorldMsgID.BuildOperate_LevelUp && maxLv == currentLv)
            {
                _comps.Tip_Bottom.Panel.SetActive(false);
                _comps.Tip_Top.Panel.SetActive(false);
                return;
            }
            // A position with y above 300 uses the bottom tip and anything else the top, so y=450
            // uses bottom and y=300 uses top.
            float panelHeight = 300;
            _comps.Tip_Bottom.Panel.SetActive(pos.y > panelHeight);
            _comps.Tip_Top.Panel.SetActive(pos.y <= panelHeight);
            BuildOperateComps.Tips tips = pos.y > panelHeight ? _comps.Tip_Bottom : _comps.Tip_Top;
            TowerType type = itemConfig.Target_TowerType;
            int towerLv = itemConfig.Target_ToweLevel;
            // Array.Find returns the default TowerConfig when no entry matches the target type and
            // level.
            TowerConfig towerConfig = Array.Find(GlobalConfig.TowerConfigs, (tc) => tc.TowerType == itemConfig.Target_TowerType && tc.Level == itemConfig.Target_ToweLevel);

            tips.Panel.transform.position = pos;

            // The title comes from the tower name, the skill's level-1 target name, the text after
            // the first ':' in Other, or the soldier name.
            switch (operateID)
            {
                case BattleWorldMsgID.BuildOperate_BuildTower:
                    tips.Name.text = towerConfig.Name.ToCL();
                    break;
                case BattleWorldMsgID.BuildOperate_CastSkill:
                    SkillNames skillname = itemConfig.Other.ToEnum<SkillNames>();
                    tips.Name.text =GlobalConfig.GetSkillConfig(skillname, 1).TargetName.ToCL();
                    break;
                case BattleWorldMsgID.BuildOperate_LevelUp:
                    string key = itemConfig.Other.Split(':')[1];
                    tips.Name.text = key.ToCL();

                    break;
                case BattleWorldMsgID.BuildOperate_BuySoldier:
                    SoldierConfig sc = GlobalConfig.SoldierConfigs[itemConfig.Other];
                    tips.Name.text = sc.Name.ToCL();
                    break;
            }
            if (operateID == BattleWorldMsgID.BuildOperate_BuilderSell)
            {
                // Sell uses the numeric localisation keys 33 and 34, with '#' in the body replaced
                // by the sell price.
                tips.Name.text = 33.ToString().ToCL();
                float sellPice = _buildOperate.SellPice;
                tips.Info.text = 34.ToString().ToCL().Replace("#", sellPice.ToString());
                

            }
            else
            {
                tips.Info.text = itemConfig.Tip_Info[currentLv].ToCL();
            }
            // All stat rows are hidden first, and only those listed in Tip_Fields are turned back
            // on.
            tips.Fields.Foreach((index, tip) => { tip.gameObject.SetActive(false); });
            // Stats are predicted for the target tower's first top soldier, or its first bottom
            // soldier when there are no top soldiers.
            if (towerConfig.TopSoldiers != null || towerConfig.BottomSoldiers != null)
            {
                string soldierKey = null;
                if (towerConfig.TopSoldiers != null)
                {
                    soldierKey = towerConfig.TopSoldiers[0];
                }
                else
                {
                    soldierKey = towerConfig.BottomSoldiers[0];
                }
                SoldierConfig soldierConfig = GlobalConfig.SoldierConfigs[soldierKey];
                if (itemConfig.Tip_Fields != null)
                {
                    for (int i = 0; i < itemConfig.Tip_Fields.Length; i++)
                    {
                        int n = itemConfig.Tip_Fields[i];
                        switch (n)
                        {
                            //远程攻击力
                            case 0:
                                // Codes 0 and 1 both use far attack power when the soldier's
                                // NearAttackRange is 0, otherwise near power, and round both ends
                                // up; (12.2, 18.0) displays as "13-18".
                                Vector2 p = soldierConfig.NearAttackRange == 0 ? TowerBase.PredictFarAttackPower(soldierKey, _world.BattleTalentConfig, type, towerLv, _world) : TowerBase.PredictNearAttackPower(soldierKey, _world.BattleTalentConfig, type, towerLv, _world);
                                tips.Fields.Find("power_p").GetChild(1).GetComponent<Text>().text = $"{Mathf.CeilToInt(p.x)}-{Mathf.CeilToInt(p.y)}";
                                tips.Fields.Find("power_p").gameObject.SetActive(true);
                                break;
                            //近战攻击力
                            case 1:
                                Vector2 m = soldierConfig.NearAttackRange == 0 ? TowerBase.PredictFarAttackPower(soldierKey, _world.BattleTalentConfig, type, towerLv, _world) : TowerBase.PredictNearAttackPower(soldierKey, _world.BattleTalentConfig, type, towerLv, _world);
                                tips.Fields.Find("power_m").GetChild(1).GetComponent<Text>().text = $"{Mathf.CeilToInt(m.x)}-{Mathf.CeilToInt(m.y)}";
                                tips.Fields.Find("power_m").gameObject.SetActive(true);
                                break;
                            //生命
                            case 2:
                                // Predicted HP is rounded up for display.
                                float hp = TowerBase.PredictHP(soldierKey, _world.BattleTalentConfig, type, towerLv, _world);
                                tips.Fields.Find("hp").GetChild(1).GetComponent<Text>().text = $"{Mathf.CeilToInt(hp)}";
                                tips.Fields.Find("hp").gameObject.SetActive(true);
                                break;
                            //攻击速度
                            case 3:
                                float attackSpeed = TowerBase.PredictFarAttackSpeed(soldierKey, _world.BattleTalentConfig, type, towerLv);
                                // Attack speed is shown as a named band from EncyclopediaPart, not
                                // as a number.
                                tips.Fields.Find("speed").GetChild(1).GetComponent<Text>().text = Worlds.GameMap.EncyclopediaPart.AttackSpeedName(attackSpeed).ToCL();
                                tips.Fields.Find("speed").gameObject.SetActive(true);
                                break;
                            //护甲
                            case 4:
                                float armor = TowerBase.PredictArmor(soldierKey, _world.BattleTalentConfig, type, towerLv);
                                // Armor is likewise shown as a named band.
                                tips.Fields.Find("armor").GetChild(1).GetComponent<Text>().text = Worlds.GameMap.EncyclopediaPart.ArmorName(armor).ToCL();
                                tips.Fields.Find("armor").gameObject.SetActive(true);
                                break;
                            //描述
                            case 5:
                                // Like the other fields, the summary is activated when listed.
                                tips.Fields.Find("summary").GetComponent<Text>().text = itemConfig.Tip_Summary.ToCL();
                                // The summary text sits on the "summary" object itself, not on
                                // child 1 as with the stat rows.
                                tips.Fields.Find("summary").gameObject.SetActive(true);
                                break;
                        }
                    }
                }
            }
        }

    }
}
