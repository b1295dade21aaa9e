/*
 * Implements a summon skill that runs ready, charge and cast animations in turn. On the cast's
 * SkillAttack frame event it summons one soldier for each SkillConfig.Call entry, at bone
 * positions BeBorn1, BeBorn2 and so on. Each summon copies the caster's DuiDuiPeng if present and
 * switches to road movement. Its melee skill is off for 1.5 seconds. It lives for CallAlive world
 * time under a coroutine that drives its logic and then kills it with TimeEnd.
 */
using EVLARO.Core;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class SanQueYi : DirectedSkillComp
    {
        CallConfig callConfig;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
        }
        public override void OnLevelChange()
        {
            base.OnLevelChange();
            callConfig = SkillConfig.GetCallConfig(0);
        }
        public override void LogicRun()
        {
            base.LogicRun();
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        void Charge(SoldierAnimState state)
        {
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        void Cast(SoldierAnimState state)
        {
            AudioManagerSource.I.PlayAsync($"VO_Skill{(int)ID}_1");
            // Installed before the cast animation starts, so a SkillAttack event fired during it
            // reaches onFrameEvent.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
        }
        void onFrameEvent(SpineAnimFrameEventName obj,SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                CastSkill();
                // skillCasted is set only after the summons have been made.
                skillCasted = true;
            }
        }
        void CastSkill() {
            // Entry i uses bone BeBorn{i+1}. Example: two Call entries spawn at BeBorn1 and
            // BeBorn2. The isbine flag set by GetBoneNodePos is not read.
            for(int i=0;i<SkillConfig.Call.Count;i++)
            {
                bool isbine = false;
                onCallMercenary(SkillConfig.Call[i], _body.GetBoneNodePos($"BeBorn{i + 1}", ref isbine));
            }
            
        }
        bool CheckDuiDuiPeng()
        {
            if (_body.skillManager.Get(SkillNames.DuiDuiPeng) != null)
            {
                return true;
            }
            return false;
        }
        void onCallMercenary(string soldierType, Vector3 pos)
        {
            if (!GlobalConfig.SoldierConfigs.ContainsKey(soldierType))
            {
                Debug.LogError("找不到怪物配置, soldierID:" + soldierType);
                return;
            }


            SummonSoldier summonInfo = new SummonSoldier
            {
                pos = pos,
                Call = soldierType,
                CallNum = 1,
                TerrainPath = new List<Vector3> { pos },
                CurPathIdx = 0,
            };

            var list = Summon(summonInfo);

            // Only the first returned soldier is set up; an empty list ends the call.
            if (list.Count <= 0) return;

            var druk = list[0];

            if (CheckDuiDuiPeng())
            {
                var skill = _body.skillManager.Get(SkillNames.DuiDuiPeng);
                druk.skillManager.Add(skill.ID, skill.Level);
            }

            var sub = druk.skillManager.Get(SkillNames.MeleeAttack_Defender);
            if (sub != null)
            {
                sub.gameObject.SetActive(false);
            }

            druk.SpineController.PlayAriseAnima(SoldierAnimState.Appear);
            // Skipped when the summon has no moveComponent.
            druk.moveComponent?.SwitchMovingType(TerrainType.道路);
            AudioManagerSource.I.PlayAsync("SFX_Skill1096_01");
            CoroutineHelper.Start(mercenary(druk));
            StartCoroutine(onAnimEnd(druk));
        }
        IEnumerator onAnimEnd(SoldierBase soldier)
        {
            yield return new WaitForSeconds(1.5f);
            var sub = soldier.skillManager.Get(SkillNames.MeleeAttack_Defender);
            if (sub != null)
            {
                sub.gameObject.SetActive(true);
            }
        }
        IEnumerator mercenary(SoldierBase soldier)
        {
            // Drives the summon's logic for CallAlive of world time, skipping paused frames, then
            // kills it with TimeEnd if it is still alive.
            var time = callConfig.CallAlive;
            var startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < time)
            {
                if (!_world.GamePause)
                {
                    soldier.LogicUpdate();
                }
                yield return null;
            }
            if (!soldier.IsDeath)
            {
                soldier.OnDeath(0, DeathType.TimeEnd, SkillNames.None, 0);
            }
        }

        void onAnimPlayEnd(SoldierAnimState obj)
        {
            // Finish fires when the cast animation ends, whether or not a SkillAttack event was
            // raised.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
