/*
 * Gives one skill two roles, chosen by whether the body is a tower part. On a body that is not a
 * part, a level change with a TowerBase creates the tower part, and a run plays a three-stage
 * blast. The blast kills the body itself and either removes the target outright or, for life level
 * 5 and above, deals Damage1. On the part, each run summons a soldier that walks to the tower's
 * GroupAlear point, deforms into its Call form, and is killed after CallAlive seconds. The
 * summoned soldier is held in summonSoldier, which blocks new summons while it exists and is
 * killed when the tower is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class Artillery_Behead : PartSkillComp
    {
        /// <summary>
        /// Set when a blast starts and not cleared in this class, so each instance blasts at most
        /// once; BlastFinish also kills the body.
        /// </summary>
        private bool inBlast;
        [SerializeField, Header("塔组件召唤的怪")]
        private SoldierBase summonSoldier;
        [SerializeField, Header("召唤的怪剩余存在时间")]
        private float aliveRemain;
        float summonAt;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // Only the tower part becomes a summon skill that may fire with no enemy present; the
            // other body keeps the base attack type.
            if (_body.IsTowerPart)
            {
                Data.AttackType = SkillAttackType.Summon;
                Data.TriggerOnNoEnemy = true;
            }
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // Keeps this skill's level in step with the tower part's build skill config when one
            // exists.
            if (_body.TowerPartBuildSkill != null)
            {
                SyncBuildOnLevelChange(_body.TowerPartBuildSkill.SkillConfig);
            }

            if (!_body.IsTowerPart && _body.TowerBase != null)
            {
                // The part is named from the first call config's Call value plus a fixed suffix,
                // so that call config entry must exist.
                CreateTowerPart($"{SkillConfig.GetCallConfig(0).Call}塔部件", false, TowerChildRenderOrder.Spine3);
            }
        }

        public override void LogicRun()
        {
            if (_body.IsTowerPart)
            {
                // While a summoned soldier is held, a run only reports its finish and backdates
                // LastRunAt. For example, WorldTime 100 and Cd 8 gives 93, as if the skill last
                // ran Cd - 1 seconds ago.
                if (summonSoldier != null)
                {
                    TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);

                    //下一次直接下一帧攻击
                    LastRunAt = _world.WorldTime - Data.Cd + 1f;
                }
                else
                {
                    LogicSummon();
                }
            }
            else if (!inBlast)
            {
                LogicBlast();
            }
        }

        public override void OnTowerDestory()
        {
            base.OnTowerDestory();

            if (summonSoldier != null)
            {
                // Kills the summoned soldier with the TowerSell death type, so it does not stay
                // behind after its tower.
                summonSoldier.OnDeath(_body.SoldierIndex, DeathType.TowerSell, ID);
            }
        }

        public void LogicBlast()
        {
            // With no live target the blast is skipped and inBlast stays false, so a later run can
            // try again.
            if (Target == null || Target.IsDeath)
            {
                Debug.Log($"[LogicBlast]Target == null || Target.IsDeath");
                return;
            }
            inBlast = true;
            // Ready, Charge and Cast chain through their end callbacks, and BlastFinish runs after
            // Cast ends.
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, BlastCharge, false);
        }

        void BlastCharge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, BlastCast, false);
        }

        void BlastCast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, BlastFinish, false);
        }

        void BlastFinish(SoldierAnimState state)
        {
            // The body dies first and the target is handled after. LifeLevel below 5 removes the
            // target with no corpse; level 5 and above takes Damage1 as a skill attack with no
            // ballistic.
            _body.OnDeath(_body.SoldierIndex, DeathType.OtherKill, ID);
            if (Target.Config.LifeLevel < 5)
            {
                Target.OnDeath(_body.SoldierIndex, DeathType.OtherKillNoCorpse, ID, 1);
            }
            else
            {
                SetAttackData(BallisticType.None);
                _attackData.SkillAttack(SkillConfig.Damage1, false, false, false);
            }

            LastRunAt = _world.WorldTime;
        }

        public void LogicDeformation()
        {
            // Turns the summon into its Call form, using an empty name when Call is null. It then
            // sets that soldier's own copy of this skill to a far skill with zero cooldown and no
            // automatic cooldown refresh.
            summonSoldier.Deformation(SkillConfig.GetCallConfig(0).Call ?? "");
            var skillManager = summonSoldier.skillManager.Skills;
            for (int i = 0; i < skillManager.Count; i++)
            {
                var skill = skillManager[i];
                if (skill.ID == this.ID)
                {
                    skill.Data.AutoRefreshCd = false;
                    skill.Data.Cd = 0;


                    skill.Data.AttackType = SkillAttackType.FarSkill;
                }
            }

            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        #region 召唤

        public void LogicSummon()
        {
            // Summon chain: Ready, then Charge, then Cast (which spawns the soldier), then Finish,
            // with each stage starting the next from its end callback.
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, SummonCharge, false, false));
        }

        void SummonCharge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, SummonCast, false, false));
        }

        void SummonCast(SoldierAnimState state)
        {
            // The spawn point is the pointA child of the spine object; without it the chain stops
            // here and nothing is summoned.
            var point = _body.SpineController.transform.Find("pointA");
            if (point == null)
            {
                Debug.LogError("预制体User_TD_c_4_02中没有pointA节点");
                return;
            }
            summonSoldier = Summon($"{SkillConfig.GetCallConfig(0).Call}变形前", point.transform.position);
            summonAt = _world.WorldTime;
            // The walk target is the tower's local position plus its GroupAlear local offset.
            var targetPos = _body.TowerBase.transform.localPosition + _body.TowerBase.GroupAlear.transform.localPosition;

            var path = summonSoldier.moveComponent?.FindPath(targetPos);

            // With no move component or no path found, a one-point path straight to the target is
            // used instead.
            if( path == null ) {
                summonSoldier.TerrainPath = new List<Vector3>() { targetPos};
            }
            else {
                summonSoldier.TerrainPath = path;
            }

            // The walk watcher and the Cast animation run side by side, so deformation waits for
            // the walk to end, not for the animation.
            StartCoroutine(WaitMoveToEnd());
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, SummonFinish, false, false));
        }

        void SummonFinish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null, false, false));
        }

        IEnumerator WaitMoveToEnd()
        {
            // Keeps waiting while no path end time has been recorded yet or the soldier is still
            // moving.
            while (summonSoldier.moveComponent.MoveToPathEndTime <= 0 || summonSoldier.moveComponent.IsMoveing)
            {
                yield return null;
            }
            LogicDeformation();
            StartCoroutine(Disappear());
         }

        IEnumerator Disappear()
        {
            // The index is captured before the wait and compared after it. If summonSoldier now
            // refers to a different soldier, that soldier is left alive.
            int soliderIndex = summonSoldier.SoldierIndex;
            yield return new WaitForSeconds(SkillConfig.GetCallConfig(0).CallAlive);
            if (summonSoldier != null && summonSoldier.gameObject != null)
            {
                if (soliderIndex != summonSoldier.SoldierIndex)
                {
                    Debug.Log($"{soliderIndex}[Disappear]到时间，不是同一个怪.index:{summonSoldier.SoldierIndex}");
                    yield break;
                }
                summonSoldier.OnDeath(_body.SoldierIndex, DeathType.OtherKill, ID);
                // Restarts the cooldown from the moment the summon is removed.
                LastRunAt = _world.WorldTime;
            }
        }
        #endregion
    }
}
