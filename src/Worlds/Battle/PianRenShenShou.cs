/*
 * Implements a player-cast summon. PlayerSkillCast halts the body's melee, records the chosen
 * point and chains ready, charge and cast animations. When the cast ends it summons one soldier
 * there and restores melee. The summon copies DuiDuiPeng if the body has it, gains ShenShouDaoZhen
 * and ShenShouShiHuo at this skill's level, and has no collider or melee for 1.8 seconds. A
 * coroutine drives it for CallAlive world time, then kills it with TimeEnd if it is still alive.
 * Each soldier-builder start moves LastRunAt earlier.
 */
using EVLARO.Core;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class PianRenShenShou : DirectedSkillComp
    {
        CallConfig callConfig;
        Vector3 _startPoint;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.AutoRun = false;
            LastRunAt = -10000;
            // The handler is added here and removed in OnDestroy. Each builder start runs
            // onSoldierBuilder_Start.
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, 10);
        }


        public override void OnLevelChange()
        {
            base.OnLevelChange();
            callConfig = SkillConfig.GetCallConfig(0);
        }

        void onSoldierBuilder_Start(object obj)
        {
            // Moves LastRunAt back by Downcount times a global weight, so more time seems to have
            // passed since the last run. Example: Downcount 5 with a weight of 2 lowers LastRunAt
            // by 10.
            LastRunAt -= _world.Part<SoldierBuilderManager>().Downcount * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Meteorite_CD_Weight].Single;
        }

        void OnDestroy()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }
        public override Vector3 StartPos(BulletAttackData atkData)
        {
            // Every bullet of this skill starts at the cast point saved in PlayerSkillCast.
            return _startPoint;
        }

        public override void PlayerSkillCast(Vector3 point)
        {
            // Drops any frame or end handlers left over from an earlier animation before the new
            // chain begins.
            _body.SpineController.OnFrameEvent = null;
            _body.SpineController.OnPlayEnd = null;
            base.PlayerSkillCast(point);
            _body.enemyComponent?.RemoveRidicule(true);
            // Assumes the body has MeleeAttack_Defender. Its target is cleared and it stays
            // inactive until onAnimPlayEnd turns it back on.
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).Target = null;
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).gameObject.SetActive(false);
            _body.moveComponent.ForciblyMove(_body.transform.position);
            TriggerSoldierLifeCycle(SoldierLifeCycle.None);
            skillCasted = true;
            _startPoint = point;
            _body.skillManager.CurrentSkill = this;
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Ready, Charge));
            // Called right after the chain starts, before any of its animations have finished.
            playerSkillCastCastComplete();
        }

        void Charge(SoldierAnimState state)
        {
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        void Cast(SoldierAnimState state)
        {
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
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

            druk.skillManager.Add(SkillNames.ShenShouDaoZhen, Level);
            druk.skillManager.Add(SkillNames.ShenShouShiHuo, Level);


            druk.SpineController.PlayAriseAnima(SoldierAnimState.Appear);
            AudioManagerSource.I.PlayAsync("SFX_Skill1100_01");
            CoroutineHelper.Start(mercenary(druk));
            StartCoroutine(onAnimEnd(druk));
        }

        IEnumerator onAnimEnd(SoldierBase soldier)
        {
            var curTime = Time.time;
            // Measured with Unity's Time.time, not world time. The collider is switched off again
            // every frame for 1.8 seconds, so nothing can turn it on during that span.
            while(Time.time- curTime <1.8f)
            {
                soldier.circleCollider2D.enabled = false;
                yield return null;
            }
            var sub = soldier.skillManager.Get(SkillNames.MeleeAttack_Defender);
            if (sub != null)
            {
                sub.gameObject.SetActive(true);
            }
            soldier.circleCollider2D.enabled = true;
        }

        bool CheckDuiDuiPeng()
        {
            if (_body.skillManager.Get(SkillNames.DuiDuiPeng) != null)
            {
                return true;
            }
            return false;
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
            // Only the first Call entry is summoned, at the point chosen by the player.
            onCallMercenary(SkillConfig.Call[0], _startPoint);
            skillCasted = false;
            _body.skillManager.Get(SkillNames.MeleeAttack_Defender).gameObject.SetActive(true);
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

    }
}
