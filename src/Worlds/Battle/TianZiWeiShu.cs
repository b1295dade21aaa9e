/*
 * A summon skill that, on the Cast animation's SkillAttack frame event, spawns one soldier per
 * Call entry at a matching bone and keeps each alive for a limited time. Call entry i is placed at
 * the bone named BeBorn followed by i + 1. Each summoned soldier gets a one-point path and is
 * switched to road movement. A coroutine then runs its LogicUpdate every unpaused frame until the
 * call config's CallAlive time has passed in world time, and kills it if it is still alive.
 * callConfig is filled only in OnLevelChange, so that must have run before any cast.
 */
using UnityEngine;
using EVLARO.Core;
using System.Collections;

namespace Worlds.Battle
{
    public class TianZiWeiShu : DirectedSkillComp
    {
        CallConfig callConfig;
        /// <summary>
        /// 重设配置
        /// </summary>
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // Only the first call config is read, and its CallAlive lifetime applies to every
            // summoned soldier.
            callConfig = SkillConfig.GetCallConfig(0);
        }

        /// <summary>
        /// 开始释放技能
        /// </summary>
        public override void LogicRun()
        {
            base.LogicRun();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        /// <summary>
        /// 蓄力状态
        /// </summary>
        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));

        }

        /// <summary>
        /// 动作效果
        /// </summary>
        private void Cast(SoldierAnimState state)
        {
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"VO_Skill{(int)ID}_1");

            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));

        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                CastSkill();
            }
        }

        /// <summary>
        /// 释放技能
        /// </summary>
        private void CastSkill()
        {
            for (int i = 0; i < SkillConfig.Call.Count; ++i)
            {
                bool hasManPos = false;
                // With two Call entries, the soldiers appear at BeBorn1 and BeBorn2. hasManPos is
                // reset for each bone.
                Vector3 pos = _body.GetBoneNodePos($"BeBorn{i + 1}", ref hasManPos);
                onCallMercenary(SkillConfig.Call[i], pos);
            }
        }

        private void onCallMercenary(string soldierType, Vector3 pos)
        {
            // An unknown soldier ID is logged and skipped, and the remaining entries are still
            // summoned.
            if (!GlobalConfig.SoldierConfigs.ContainsKey(soldierType))
            {
                Debug.LogError("找不到怪物配置, soldierID:" + soldierType);
                return;
            }

            // A one-point path at the spawn position, so CurPathIdx 0 is the spawn point itself.
            var terrainPath = new System.Collections.Generic.List<Vector3>() { pos };

            SummonSoldier summon = new()
            {
                pos = pos,
                Call = soldierType,
                CallNum = 1,    //数量
                TerrainPath = terrainPath,
                CurPathIdx = 0
            };

            var soldiers = Summon(summon);

            if (soldiers.Count <= 0)
            {
                return;
            }

            var mercenarySoldier = soldiers[0];
            mercenarySoldier.moveComponent?.SwitchMovingType(TerrainType.道路);
            // The lifetime coroutine runs on CoroutineHelper rather than on this component.
            CoroutineHelper.Start(mercenary(mercenarySoldier));
        }

        IEnumerator mercenary(SoldierBase soldier)
        {
            float time = callConfig.CallAlive;
            float startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < time)
            {
                // This loop drives the summoned soldier's update. While the world is paused the
                // update is skipped, but the world-time check still runs.
                if (!_world.GamePause) soldier.LogicUpdate();
                yield return null;
            }

            if (!soldier.IsDeath)
            {
                // On expiry the soldier is killed with DeathType.TimeEnd; a soldier that is
                // already dead is left alone.
                soldier.OnDeath(0, DeathType.TimeEnd);
            }
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
