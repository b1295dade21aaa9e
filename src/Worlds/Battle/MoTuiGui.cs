/*
 * Runs a far-range skill through ready, charge and cast animations, each started when the previous
 * one ends. When the cast ends it fires a "MoTuiGui" bullet at the target point. After KeepTime of
 * world time, or as soon as Target becomes null, it fires a "MoTuiGuiAttack" bullet from where the
 * first bullet is. CastSummonSkill separately summons soldiers at a dead soldier's position. Each
 * summon copies this body's DuiDuiPeng if present, has its melee skill off for 1.5 seconds, and is
 * driven and finally expired by a coroutine. SkillTarget and HurtBulletPos carry state from the
 * cast to the later attack.
 */
using EVLARO.Core;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class MoTuiGui : DirectedSkillComp
    {
        /// <summary>
        /// Filled in OnLevelChange. Its CallAlive sets how long summons live, so it must be set
        /// before CastSummonSkill runs.
        /// </summary>
        CallConfig callConfig;
        /// <summary>
        /// Start point for bullets whose ballistic type is not TargetPoint (see StartPos).
        /// AttackTarget sets it.
        /// </summary>
        public Vector3 HurtBulletPos;
        public SoldierBase SkillTarget;
        public Vector3 FristPos;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }
        public override void OnLevelChange()
        {
            base.OnLevelChange();
            callConfig = SkillConfig.GetCallConfig(0);
        }
        public override void LogicRun()
        {
            base.LogicRun();
            // Captured before the animation chain starts, so the cast still has a fallback target
            // if Target changes meanwhile.
            SkillTarget = Target;
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        void Charge(SoldierAnimState state)
        {
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        void Cast(SoldierAnimState state)
        {
            AudioManagerSource.I.PlayAsync($"VO_Skill{(int)ID}_1");
            StartCoroutine(base.Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
        }

        public void CastSummonSkill(SoldierBase deathSoldier)
        {
            // A positive LifeLevel spawns two summons 30 units to either side; otherwise one
            // spawns at the exact spot. Example: a death at (100,0,0) with LifeLevel 1 gives
            // summons at (70,0,0) and (130,0,0).
            if (deathSoldier.Config.LifeLevel > 0)
            {
                onCallMercenary(SkillConfig.Call[0], deathSoldier.transform.position - new Vector3(30, 0, 0));
                onCallMercenary(SkillConfig.Call[0], deathSoldier.transform.position + new Vector3(30, 0, 0));
            }
            else
            {
                onCallMercenary(SkillConfig.Call[0], deathSoldier.transform.position);
            }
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

            // The melee skill stays off while the appear animation plays; onAnimEnd turns it back
            // on after 1.5 seconds.
            var sub = druk.skillManager.Get(SkillNames.MeleeAttack_Defender);
            if (sub != null)
            {
                sub.gameObject.SetActive(false);
            }

            druk.SpineController.PlayAriseAnima(SoldierAnimState.Appear);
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
            // Runs the summon's LogicUpdate each frame for CallAlive of world time, skipping
            // paused frames. A summon still alive afterwards dies with TimeEnd, which DuiDuiPeng
            // treats as no explosion.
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

        bool CheckDuiDuiPeng()
        {
            if (_body.skillManager.Get(SkillNames.DuiDuiPeng) != null)
            {
                return true;
            }
            return false;
        }

        public override bool SetAttackData(BallisticType ballisticType = BallisticType.None)
        {
            // Returns false only when the body is dead, and in that case leaves the previous
            // _attackData in place.
            if (_body.IsDeath)
                return false;

            _attackData = CreateBulletAttackData(ballisticType);
            return true;
        }

        void onAnimPlayEnd(SoldierAnimState obj)
        {
            SetAttackData(BallisticType.TargetPoint);
            // BulletName is written on the shared SkillConfig just before each CreateBullet, so it
            // picks which bullet is made. AttackTarget later switches it to "MoTuiGuiAttack".
            SkillConfig.BulletName = "MoTuiGui";
            // Falls back to the target captured in LogicRun when the new attack data has none.
            if (_attackData.Target == null)
            {
                _attackData.Target = SkillTarget;
            }

            _attackData.CreateBullet(null,false,null,true);
            StartCoroutine(WaitToAttack());
            // Finish is signalled right after the first bullet, while WaitToAttack keeps running
            // on its own.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            // Target-point bullets start where the base places them. Any other type starts 80
            // units above HurtBulletPos.
            if (atkData.BallisticType == BallisticType.TargetPoint)
                return base.StartPos(atkData);
            return HurtBulletPos + new Vector3(0,80,0);
        }

        IEnumerator WaitToAttack()
        {

            var startTime = _world.WorldTime;
            var KeepTime = SkillConfig.KeepTime;
            // Waits up to KeepTime of world time, checking each frame. A null Target cuts the wait
            // short and attacks at once.
            while (_world.WorldTime - startTime < KeepTime)
            {
                if (Target == null)
                {
                    AttackTarget();
                    yield break;
                }
                yield return null;

            }
            AttackTarget();
        }

        void AttackTarget()
        {
            // If the first bullet is gone, the follow-up uses SkillTarget's position. With neither
            // available, nothing is fired.
            if (_attackData.Bullet==null)
            {
                if (SkillTarget== null)
                {                
                    return;
                }
                HurtBulletPos = SkillTarget.transform.position;
            }
            else
            {
                HurtBulletPos = _attackData.Bullet.transform.position;
            }
            SkillConfig.BulletName = "MoTuiGuiAttack";
            _attackData.CreateBullet(null,false,null,true);
        }
    }
}
