/*
 * Drives one player skill button on the HUD. Awake subscribes to seven messages. Init, called from
 * MainPanelOutput, binds the button to its config, finds the player's matching SkillComp and
 * registers the item with PlayerSkillPart. Update draws the cooldown overlay and toggles
 * clickability every frame from that SkillComp. Selection toggles on PlayerSkill_Select and clears
 * on cast, and a coroutine then flashes the icon once the cooldown ends. Story-mode lock and
 * unlock messages and build start refresh the lock overlay and cooldown-reduction text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    /// <summary>
    ///旧的子弹技能UI绑定组件
    /// </summary>
    public class PlayerSkillItemComp : MonoBehaviour, IPlayrSkillItem
    {
        private PlayerSkillListConfig _config;
        public GameObject Select;
        public GameObject Lock;
        public GameObject Flash;
        public GameObject HeroDeath;
        public Image CD;
        public Image Icon;
        private BattleWorld _world;
        private bool _select;
        public Text DowncountText;
        private SkillComp _skillComp;
        private SkillNames _skillID;

        private void Awake()
        {
            // Requires the current world to be a BattleWorld when the item is created.
            _world = WorldBase.Current as BattleWorld;
            _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Select, onSelect);
            _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Cast, onCast);
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, 11);
            _world.Messenger.Add(BattleWorldMsgID.StoryMode_UnlockSkill, onStoryMode_UnlockSkill);
            _world.Messenger.Add(BattleWorldMsgID.StoryMode_LockSkill, onStoryMode_LockSkill);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Create, onSoldier_Create);
            _world.Messenger.Add(BattleWorldMsgID.Soldier_Death, onSoldier_Death, 10);
        }

        private void OnDestroy()
        {
            // If Awake found no BattleWorld, there are no subscriptions to remove.
            if (_world == null) return;
            _world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Select, onSelect);
            _world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Cast, onCast);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
            _world.Messenger.Remove(BattleWorldMsgID.StoryMode_UnlockSkill, onStoryMode_UnlockSkill);
            _world.Messenger.Remove(BattleWorldMsgID.StoryMode_LockSkill, onStoryMode_LockSkill);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Create, onSoldier_Create);
            _world.Messenger.Remove(BattleWorldMsgID.Soldier_Death, onSoldier_Death);
        }

        private void Update()
        {
            // Before Init, or when no SkillComp matched, the overlay is full and the icon cannot
            // be clicked.
            if (_skillComp == null)
            {
                Icon.raycastTarget = false;
                this.CD.fillAmount = 1;
                return;
            }

            if (_skillComp.CdRemain > 0)
            {
                // Example: CdRemain 3 with Cd 12 gives 0.25.
                this.CD.fillAmount = _skillComp.CdRemain / _skillComp.Data.Cd;
                Icon.raycastTarget = false;
            }
            else
            {
                //刚恢复可用状态
                if (this.CD.fillAmount != 0)
                {
                    // Since fillAmount is set to 0 right after, the sound plays only on the first
                    // ready frame of each cooldown.
                    AudioManagerSource.I.PlayAsync("SFX_War_28");
                }

                this.CD.fillAmount = 0;
                Icon.raycastTarget = true;
            }
        }

        private void onSoldier_Death(object obj)
        {
            // Only the hero-skill item reacts to deaths; every other item ignores them.
            if (_skillID != SkillNames.HeroSkill)
            {
                return;
            }

            var sd = obj as SoldierBase;

            // A soldier counts as a hero only if its type is in HeroConfigs.
            if (!GlobalConfig.HeroConfigs.ContainsKey(sd.Config.SoldierType))
            {
                return;
            }

            HeroDeath.SetActive(true);
        }

        private void onSoldier_Create(object obj)
        {
            if (_skillID != SkillNames.HeroSkill)
            {
                return;
            }

            var sd = obj as SoldierBase;

            if (!GlobalConfig.HeroConfigs.ContainsKey(sd.Config.SoldierType))
            {
                return;
            }

            HeroDeath.SetActive(false);
        }

        private void onStoryMode_LockSkill(object obj)
        {
            // Lock and unlock both lead to the same refresh, which changes nothing while IsLocking
            // is still true.
            if ((SkillNames)obj != _skillID)
            {
                return;
            }

            onSoldierBuilder_Start(null);
        }

        private void onStoryMode_UnlockSkill(object obj)
        {
            if ((SkillNames)obj != _skillID)
            {
                return;
            }

            onSoldierBuilder_Start(null);
        }

        private void onSoldierBuilder_Start(object obj)
        {
            Debug.LogWarning($"刷新技能UI:{_skillID}");

            //锁定状态
            if (PlayerSkillPart.IsLocking(_world, _skillID))
            {
                // While the skill is locked, the Lock overlay and the cooldown text stay as they
                // were.
                return;
            }

            Lock.SetActive(false);

            float cd = 0;
            // Only these two skills get a value: the builder's Downcount times a configured
            // weight. Example: Downcount 20 and weight 0.5 give "-10s"; other skills stay at 0 and
            // show no text.
            switch (_skillID)
            {
                case SkillNames.LeiPiJiNeng:
                    cd = _world.Part<SoldierBuilderManager>().Downcount *
                         BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Meteorite_CD_Weight].Single;
                    break;
                case SkillNames.ZhaoHuanYongBing:
                    cd = _world.Part<SoldierBuilderManager>().Downcount *
                         BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Mercenary_CD_Weight].Single;
                    break;
            }

            if (cd > 0)
            {
                this.DowncountText.text = $"-{cd.Ceil()}s";
                // Turning the text off and on makes its OnEnable handlers run again, restarting
                // anything they start.
                this.DowncountText.gameObject.SetActive(false);
                this.DowncountText.gameObject.SetActive(true);
            }
        }

        public void OnClick()
        {
            if (this.Lock.activeSelf)
            {
                return;
            }

            if (!CanCast())
            {
                return;
            }

            // Every item, and also HeroOutput, receives this message and updates its highlight.
            _world.Messenger.Broadcast(BattleWorldMsgID.PlayerSkill_Select, _skillID);
        }

        /// <summary>
        /// 再完成初始化
        /// </summary>
        /// <param name="config"></param>
        public void Init(PlayerSkillListConfig config)
        {
            _config = config;
            name = _skillID.ToString();
            CD.fillAmount = 0;

            Select.gameObject.SetActive(false);
            DowncountText.gameObject.SetActive(false);
            this.Lock.SetActive(true);
            Flash.SetActive(false);
            HeroDeath.SetActive(false);

            AddressablesHelper.SetSpritePath(Icon, $"Worlds/Battle/PlayerSkillPart/Spine/{config.Icon}.png");
            
            _skillID = config.SKillName;
            // If no skill has this ID, _skillComp stays null and the item stays inert in Update
            // and CanCast.
            _skillComp = _world.Part<PlayerSkillPart>().Player.skillManager.Skills.Find(s => s.ID == _skillID);

            // PlayerSkillPart keeps this item under its skill ID.
            _world.Part<PlayerSkillPart>().Items.Add(_skillID, this);
        }

        private void onSelect(object obj)
        {
            // While CanCastSkill is false, selection messages are ignored completely, including
            // the sound.
            if (_world.Part<PlayerSkillPart>().CanCastSkill == false)
            {
                return;
            }

            var curSelectSkill = (SkillNames)obj;

            var select = curSelectSkill == _skillID;
            // Clicking the same skill toggles it, and selecting any other skill clears this one.
            // Example: with A selected, clicking B turns A off and B on, and clicking B again
            // turns B off.
            _select = select ? !_select : false;
            Select.SetActive(_select);
            AudioManagerSource.I.PlayAsync("SFX_War_11");
        }

        private void onCast(object obj)
        {
            if (!CanCast())
            {
                return;
            }

            var curCastSkill = (SkillNames)obj;

            var select = curCastSkill == _skillID;

            if (curCastSkill == SkillNames.HeroSkill)
            {
                // The generic hero skill is resolved to the concrete skill from PlayerSkillPart
                // before the config lookup.
                curCastSkill = _world.Part<PlayerSkillPart>().HeroSkill();
            }

            var skillConfig = GlobalConfig.GetSkillConfig(curCastSkill);
            if (select)
            {
                _select = false;
                Select.SetActive(_select);
                CoroutineHelper.Start(cd(skillConfig.Cd));
            }
        }

        /// <summary>
        /// Waits at least one frame, then polls until CdRemain reaches 0 or the SkillComp is gone.
        /// It then restores clicks and restarts Flash.
        /// </summary>
        IEnumerator cd(float time)
        {
            Icon.raycastTarget = false;

            do
            {
                yield return null;
            } while (_skillComp?.CdRemain > 0);

            Icon.raycastTarget = true;
            Flash.SetActive(false);
            Flash.SetActive(true);
        }

        public bool CanCast()
        {
            if (_skillComp == null)
            {
                return false;
            }

            if (_skillID == SkillNames.HeroSkill)
            {
                // The hero skill needs at least one hero, and the first entry must not be empty.
                if (_world.Part<Hero>().Heros.Count == 0 || _world.Part<Hero>().Heros[0] == default)
                {
                    return false;
                }
            }

            if (PlayerSkillPart.IsLocking(_world, _skillComp.ID))
                return false;

            // When all other checks pass, the skill is ready only once its cooldown has run out.
            return _skillComp.CdRemain <= 0;
        }
    }
}
