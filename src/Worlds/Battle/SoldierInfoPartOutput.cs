/*
 * Drives the battle info panel that shows details for one selected soldier or one tower, reacting
 * to messages from the world's messenger. Show messages fill the panel once and set a flag.
 * LogicUpdate then refreshes the numbers for that target every tick until a hide or a matching
 * death message clears it. The soldier and tower paths write into the same
 * SoldierInfoPartPanelComps widgets, so each show first hides every stat row and then turns on
 * only the rows that fit the target. Listeners exist only between OnEnable and OnDisable, and
 * OnDisable also clears the panel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EVLARO.Core;
using EVLARO.Play;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Worlds.GameMap;
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;

namespace Worlds.Battle
{
    /// <summary>
    /// Implements IPartOutput, so its owner calls OnEnable, LogicUpdate, OnDisable and Dispose.
    /// </summary>
    public class SoldierInfoPartOutput: IPartOutput
    {
        /// <summary>
        /// Needed for its messenger, terrain and the SoldierInfoPart debug flag; set to null by
        /// Dispose.
        /// </summary>
        BattleWorld _world;
        SoldierInfoPartPanelComps _comps;
        /// <summary>
        /// Each flag tells LogicUpdate whether its matching target field should be refreshed this
        /// tick.
        /// </summary>
        bool _updateSoldierInfo;
        bool _updateTowerInfo;
        SoldierBase _soldierInfo;
        TowerBase _tower;
        public SoldierInfoPartOutput(BattleWorld world)
        {
            _world = world;
            // The panel must already be in the scene under this exact name, or GetComponent runs
            // on a null result.
            _comps = GameObject.Find("SoldierInfoPartPanel").GetComponent<SoldierInfoPartPanelComps>();
            _comps.Box.SetActive(false);
            _comps.Range_RT.gameObject.SetActive(false);
            _comps.MoveRange_RT.gameObject.SetActive(false);
        }
        public void Dispose()
        {
            // Releases the panel object itself, so this output cannot be reused after Dispose.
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
            removeListener();
            // Passing null is fine because the hide handler ignores its argument; this unselects
            // the soldier and hides the range rings.
            onSoldierInfo_Hide(null);
        }

        void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.SoldierInfo_ShowSoldier, onSoldierInfo_ShowSoldier);
            _world.Messenger.Add(BattleWorldMsgID.SoldierInfo_ShowTower, onSoldierInfo_ShowTower);
            _world.Messenger.Add(BattleWorldMsgID.SoldierInfo_Hide, onSoldierInfo_Hide);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
        }
        void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierInfo_ShowSoldier, onSoldierInfo_ShowSoldier);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierInfo_ShowTower, onSoldierInfo_ShowTower);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierInfo_Hide, onSoldierInfo_Hide);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
        }

        /// <summary>
        /// The cast gives null for a non-soldier payload, so when nothing is selected null equals
        /// null and the hide still runs, which only resets already cleared state.
        /// </summary>
        void onSoldier_Death(object obj)
        {
            if (obj as SoldierBase == _soldierInfo)
            {
                onSoldierInfo_Hide(null);
            }
        }
        void onSoldierInfo_Hide(object obj)
        {
            _updateSoldierInfo = false;
            // Only a soldier is told UnSelect; a tower has no select state here, so it is just
            // dropped.
            if (_soldierInfo != null)
            {
                _soldierInfo.UnSelect();
                _soldierInfo = null;
            }
            _updateTowerInfo = false;
            _tower = null;
            
            
            _comps.PanelEffect.Hide();
            _comps.Range_RT.gameObject.SetActive(false);
            _comps.MoveRange_RT.gameObject.SetActive(false);
            // The debug box is the parent of DebugText, so its visibility is toggled through the
            // parent object.
            _comps.DebugText.transform.parent.gameObject.SetActive(false);
        }

        void onSoldierInfo_ShowSoldier(object obj)
        {
            SoldierBase soldier = obj as SoldierBase;
            // The cast gives null for a payload of the wrong type, and showSoldierInfo then fails
            // at its first line when it calls OnSelect.
            showSoldierInfo(_comps, soldier);
        }
        void onSoldierInfo_ShowTower(object obj)
        {
            TowerBase tower = obj as TowerBase;
            showTowerInfo(_comps, tower);
        }
        /// <summary>
        /// Both branches can run in one tick if both flags are set; showing a tower does not clear
        /// the soldier flag.
        /// </summary>
        public void LogicUpdate()
        {
            if (_updateSoldierInfo)
            {
                updateSoldierInfo(_comps, _soldierInfo);
            }
            if (_updateTowerInfo)
            {
                updateTowerInfo(_comps, _tower);
            }
            
        }
        /// <summary>
        /// The new soldier is selected before the old one is unselected, and if the same soldier is
        /// shown again it is not unselected, so it stays selected.
        /// </summary>
        void showSoldierInfo(SoldierInfoPartPanelComps comps, SoldierBase soldier)
        {
            soldier.OnSelect();
            if (_soldierInfo != null && _soldierInfo != soldier)
            {
                _soldierInfo.UnSelect();    
            }
            
            comps.DebugText.transform.parent.gameObject.SetActive(_world.Part<SoldierInfoPart>().ShowDebugUI);
            
            // Every stat row is hidden first because a tower may have left other rows on; only the
            // rows a soldier uses are turned back on below.
            comps.HP.SetActive(false);
            comps.Maxhp.SetActive(false);
            comps.Power_P.SetActive(false);
            comps.Power_M.SetActive(false);
            comps.Armor_P.SetActive(false);
            comps.Armor_M.SetActive(false);
            comps.Range.SetActive(false);
            comps.Speed.SetActive(false);
            comps.CD.SetActive(false);
            comps.CoreAttack.SetActive(false);
            comps.Summary.SetActive(false);
            comps.Range_RT.gameObject.SetActive(false);
            comps.MoveRange_RT.gameObject.SetActive(false);
            
            SoldierConfig config = soldier.Config;
            Faction faction = config.Faction;
            PowerType powerType = soldier.PowerType;
            ResistanceType resistanceType = config.ResistanceType;
            
            comps.HP.SetActive(true);
            comps.Power_M.SetActive(powerType == PowerType.Magic);
            comps.Power_P.SetActive(powerType == PowerType.Physics);
            comps.Armor_M.gameObject.SetActive(resistanceType == ResistanceType.Magic);
            comps.Armor_P.gameObject.SetActive(resistanceType == ResistanceType.Physics);
            // Offensive soldiers show core attack in place of a cooldown; every other faction
            // shows the CD row.
            comps.CoreAttack.SetActive(faction == Faction.Offensive);
            comps.CD.SetActive(faction != Faction.Offensive);
            // With an empty icon name the previous target's sprite stays in place.
            if (!string.IsNullOrEmpty(config.Icon))
            {
                AddressablesHelper.SetSpritePath(comps.Icon, $"ArtResources/Icons/{config.Icon}.png");
            }
        
            
            comps.Name.text = MultiLanguage.ToCL(config.Name);
            float cd = 0f;
            // Heroes take their revive time from HeroConfigs, for example a ReliveCd of 30 shows
            // "30". Other soldiers take the RebirthsTime of the tower whose BottomSoldiers holds
            // them, and the loop keeps going, so the last match wins.
            if (GlobalConfig.HeroConfigs.ContainsKey(soldier.Config.SoldierType))
            {
                cd = GlobalConfig.HeroConfigs[soldier.Config.SoldierType].ReliveCd;
            }
            else
            {
                foreach (TowerBase towerBase in _world.Terrain.TowerBases)
                {
                    if (towerBase.BottomSoldiers.Contains(soldier))
                    {
                        cd = towerBase.RebirthsTime;
                    }
                }
            }
                
            // A cooldown of zero or less, including when no tower matched, is shown as "-".
            comps.CD_Text.text = cd > 0?cd.ToString():"-";

            // The fields are filled at once so the panel is correct before the first LogicUpdate
            // tick.
            updateSoldierInfo(comps, soldier);
            
            // Any tower display is dropped so LogicUpdate refreshes only this soldier.
            _updateTowerInfo = false;
            _tower = null;
            _updateSoldierInfo = true;
            _soldierInfo = soldier;
            comps.PanelEffect.Show();
        }
        void updateSoldierInfo(SoldierInfoPartPanelComps comps, SoldierBase soldier)
        {
            SoldierConfig config = soldier.Config;
            // Units with a melee minimum above zero show near power, others show far physical
            // power; both are min-max pairs.
            var np = config.NearPower.x > 0  ? soldier.NearAttackPower : soldier.FarAttackPhysicsPower;
            var fpp = soldier.FarAttackMagicPower;
            float arP = soldier.PhysicsArmor;
            float arM = soldier.MagicArmor;
            var coreAtk = config.CoreAttack;
            var hp = soldier.HP;
            var manxhp = soldier.MaxHP;
            
            // Both ends are rounded up, so a range of (10.2, 15.7) reads "11-16".
            comps.Power_M_Text.text = $"{Mathf.CeilToInt(fpp.x)}-{Mathf.CeilToInt(fpp.y)}";
            comps.Power_P_Text.text = $"{Mathf.CeilToInt(np.x)}-{Mathf.CeilToInt(np.y)}";
            // When both the melee/physical minimum and the magic minimum are zero, the physical
            // text is replaced by a localized string.
            if (np.x == 0 && fpp.x == 0)//攻城器械无普通攻击
            {
                comps.Power_P_Text.text = MultiLanguage.ToCL(14.ToString());
            }
            comps.Armor_M_Text.text = MultiLanguage.ToCL(EncyclopediaPart.ArmorName(arM));
            comps.Armor_P_Text.text = MultiLanguage.ToCL(EncyclopediaPart.ArmorName(arP));
            comps.CoreAttack_Text.text = coreAtk.ToString();
            // The HP bar fill is current HP over max HP; the HP text is blank when max HP is zero.
            comps.Rate.fillAmount = hp / manxhp;
            comps.HP_Text.text = manxhp==0?"":$"{Mathf.CeilToInt(hp)}/{Mathf.CeilToInt(manxhp)}";

            StringBuilder debug = new StringBuilder();
            // Format 000.000 pads to three digits on both sides, so 1.5 shows as "001.500".
            debug.AppendLine($"暴击:{soldier.buffManager.BuffIncrease(BuffType.Crit):000.000}");
            debug.AppendLine($"闪避:{soldier.buffManager.BuffIncrease(BuffType.Dodge):000.000}");
            debug.AppendLine($"护甲:{soldier.PhysicsArmor:000.000}");
            debug.AppendLine($"魔抗:{soldier.MagicArmor:000.000}");
            debug.AppendLine($"移速:{soldier.MoveVelocity:000.000}");
            // Recovery values are scaled by one plus the HPRecoverScale buff, so 2 with a 0.5 buff
            // shows 3.
            debug.AppendLine($"回复:{soldier.HPRecovery * (1f + soldier.buffManager.BuffIncrease(BuffType.HPRecoverScale)):000.000}");
            debug.AppendLine($"战复:{soldier.AttackHPRecovery  * (1f + soldier.buffManager.BuffIncrease(BuffType.HPRecoverScale)):000.000}");
            debug.AppendLine($"常复:{soldier.HPRecovery2 * (1f + soldier.buffManager.BuffIncrease(BuffType.HPRecoverScale)):000.000}");
            debug.AppendLine($"近速:{soldier.NearAttackSpeed:000.000}");
            debug.AppendLine($"远速:{soldier.FarAttackSpeed:000.000}");
            // TrimEnd removes the line break that AppendLine leaves after the last line.
            comps.DebugText.text = debug.ToString().TrimEnd();
        }
        /// <summary>
        /// Unlike the soldier path, this does not clear _updateSoldierInfo or unselect the shown
        /// soldier.
        /// </summary>
        void showTowerInfo(SoldierInfoPartPanelComps comps, TowerBase tower)
        {
            _tower = tower;
            
            comps.HP.SetActive(false);
            comps.Maxhp.SetActive(false);
            comps.Power_P.SetActive(false);
            comps.Power_M.SetActive(false);
            comps.Armor_P.SetActive(false);
            comps.Armor_M.SetActive(false);
            comps.Range.SetActive(false);
            comps.Speed.SetActive(false);
            comps.CD.SetActive(false);
            comps.CoreAttack.SetActive(false);
            comps.Summary.SetActive(false);
            // The debug box shows only when the tower has a top soldier and the debug flag is on;
            // updateTowerInfo checks the same box state.
            comps.DebugText.transform.parent.gameObject.SetActive( tower.TopSoldiers.Count > 0 && _world.Part<SoldierInfoPart>().ShowDebugUI);
            
            TowerInfo town = tower.GetTowerInfo();
            // The config is matched on both tower type and current level, so a tower that changes
            // level maps to a different entry.
            TowerConfig config =
                Array.Find(GlobalConfig.TowerConfigs, (tc) => tc.TowerType == tower.TowerType && tc.Level == tower.TowerLevel);
            
            
            // For defenders, BaseHP picks the layout: towers with HP show armor, cooldown and max
            // HP, while towers with zero BaseHP show range and speed. Other factions show only the
            // summary.
            if (config.Faction == Faction.Defender)
            {
                comps.Power_M.SetActive(town.PowerType == PowerType.Magic);
                comps.Power_P.SetActive(town.PowerType == PowerType.Physics);
                comps.Armor_M.gameObject.SetActive(town.BaseHP > 0 && town.ArmorType == ResistanceType.Magic);
                comps.Armor_P.gameObject.SetActive(town.BaseHP > 0 && town.ArmorType == ResistanceType.Physics);
                comps.CD.SetActive(town.BaseHP > 0);
                comps.Maxhp.SetActive(town.BaseHP > 0);
                comps.Range.SetActive(town.BaseHP == 0);
                comps.Speed.SetActive(town.BaseHP == 0);
            }
            else
            {
                comps.Summary.SetActive(true);
            }

            if (!string.IsNullOrEmpty(config.Icon1))
            {
                AddressablesHelper.SetSpritePath(comps.Icon, $"ArtResources/Icons/{config.Icon1}.png");
            }
        
            
            comps.Name.text = MultiLanguage.ToCL(config.Name);
            _updateTowerInfo = true;
            
            // The ring is centred on the tower and is twice the range wide; its height is divided
            // by EllipseCollider2D.W_H, so with range 100 and a W_H of 2 it is 200 by 100.
            if (TowerTypeHelper.NormalInfoTower(tower.TowerType))
            {
                comps.Range_RT.gameObject.SetActive(true);
                comps.Range_RT.position = tower.transform.position;
                float size = town.Range * 2f;
                comps.Range_RT.sizeDelta = new Vector2(size, size / EllipseCollider2D.W_H);//菱形锯齿屏，您别较真
            }
            else
            {
                comps.Range_RT.gameObject.SetActive(false);
            }
            
            if (TowerTypeHelper.GroupMoveTower(tower.TowerType))
            {
                comps.MoveRange_RT.gameObject.SetActive(true);
                comps.MoveRange_RT.position = tower.transform.position;
                float size = town.Range * 2f;
                comps.MoveRange_RT.sizeDelta = new Vector2(size, size / EllipseCollider2D.W_H);
            }
            else
            {
                comps.MoveRange_RT.gameObject.SetActive(false);
            }
            
            _comps.PanelEffect.Show();
        }
        /// <summary>
        /// Runs every tick while a tower is shown, so changes to the tower's info appear live.
        /// </summary>
        void updateTowerInfo(SoldierInfoPartPanelComps comps, TowerBase tower)
        {
            TowerInfo info = tower.GetTowerInfo();
            TowerConfig config = tower.Config;

            Vector2 power = info.Power;
            // One value goes into both the magic and physical texts because the show step makes
            // only the row that matches the power type visible; armor below works the same way.
            comps.Power_M_Text.text = $"{Mathf.CeilToInt(power.x)}-{Mathf.CeilToInt(power.y)}";
            comps.Power_P_Text.text = $"{Mathf.CeilToInt(power.x)}-{Mathf.CeilToInt(power.y)}";

            comps.Armor_M_Text.text = MultiLanguage.ToCL(EncyclopediaPart.ArmorName(info.Armor));
            comps.Armor_P_Text.text = MultiLanguage.ToCL(EncyclopediaPart.ArmorName(info.Armor));
            comps.CD_Text.text = info.CD.ToString();
            comps.Maxhp_Text.text = info.HP.ToString();
            comps.AttackSpeed_Text.text = MultiLanguage.ToCL(EncyclopediaPart.AttackSpeedName(info.Speed));
            comps.Range_Text.text = MultiLanguage.ToCL(EncyclopediaPart.RangeName(info.Range));
            comps.Summary_Text.text = MultiLanguage.ToCL(info.Summary);
            // The rings are placed again each tick so they follow the tower's current position and
            // range.
            if (TowerTypeHelper.NormalInfoTower(tower.TowerType))
            {
                comps.Range_RT.gameObject.SetActive(true);
                comps.Range_RT.position = tower.transform.position;
                float size = info.Range * 2f;
                comps.Range_RT.sizeDelta = new Vector2(size, size / EllipseCollider2D.W_H);//菱形锯齿屏，您别较真
            }
            else
            {
                comps.Range_RT.gameObject.SetActive(false);
            }
            if (TowerTypeHelper.GroupMoveTower(tower.TowerType))
            {
                comps.MoveRange_RT.gameObject.SetActive(true);
                comps.MoveRange_RT.position = tower.transform.position;
                float size = info.Range * 2f;
                comps.MoveRange_RT.sizeDelta = new Vector2(size, size / EllipseCollider2D.W_H);
            }
            else
            {
                comps.MoveRange_RT.gameObject.SetActive(false);
            }
            
            // Debug text is refreshed only while the box is shown and a top soldier still exists.
            if ( comps.DebugText.transform.parent.gameObject.activeSelf && tower.TopSoldiers.Count > 0)
            {

                // Only the first top soldier's stats are shown. Unlike the soldier path these
                // values are unscaled, use four decimals, and keep the final line break.
                SoldierBase soldier = tower.TopSoldiers[0];
                
                StringBuilder debug = new StringBuilder();
                debug.AppendLine($"护甲:{soldier.PhysicsArmor:F4}");
                debug.AppendLine($"魔抗:{soldier.MagicArmor:F4}");
                debug.AppendLine($"移速:{soldier.MoveVelocity:F4}");
                debug.AppendLine($"回复:{soldier.HPRecovery:F4}");
                debug.AppendLine($"战复:{soldier.AttackHPRecovery :F4}");
                debug.AppendLine($"近速:{soldier.NearAttackSpeed:F4}");
                debug.AppendLine($"远速:{soldier.FarAttackSpeed:F4}");
                comps.DebugText.text = debug.ToString();
            }
        }
    }
    /// <summary>
    /// Plain data for one tower, returned by GetTowerInfo and read by both tower paths; BaseHP
    /// chooses the defender layout and Power is a min-max pair.
    /// </summary>
    public class TowerInfo
    {
        public Vector2 Power;
        public PowerType PowerType;
        public float Range;
        public float Speed;
        public float HP;
        public float BaseHP;
        public float Armor;
        public ResistanceType ArmorType;
        public float CD;
        public string Summary;
    }
}
