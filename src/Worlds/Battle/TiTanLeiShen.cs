/*
 * A summon skill that plays a Ready, Charge, Cast animation chain and then repeatedly imprisons
 * random base towers by spawning an ImprisonTower prefab on each. Before the chain starts,
 * LogicRun copies the per-wave tower count from SilenceNum and the lock duration from KeepTime
 * into fields, and imprisonTower reads them on every wave. During Cast a coroutine sends a wave
 * every three seconds until CallAlive[0] seconds of world time have passed. Separately, the end of
 * the Cast animation signals the Finish life-cycle step and plays the Finish animation.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 110 雷神
    /// </summary>
    public class TiTanLeiShen : DirectedSkillComp
    {
        [Header("锁定的塔防prefab")]
        public GameObject Prefab;

        /// <summary>
        /// The number of towers locked per wave, copied from SilenceNum in LogicRun.
        /// </summary>
        private int _count;
        private float _imprisonTime;

        /// <summary>
        /// 重设配置
        /// </summary>
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        /// <summary>
        /// 开始释放技能
        /// </summary>
        public override void LogicRun()
        {
            _count = SkillConfig.SilenceNum;
            _imprisonTime = SkillConfig.KeepTime;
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
            StartCoroutine(callSkill());
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
        }

        IEnumerator callSkill()
        {
            //SFX_Skill1041_01
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1041_01");

            // With CallAlive[0] = 7 and world time advancing with Unity time, waves fire at about
            // 0, 3 and 6 seconds, giving three waves. The first wave runs before any wait.
            float time = (float)SkillConfig.CallAlive[0];
            float delay = 3;
            float endTime = (float)_world.WorldTime + time;
            while (_world.WorldTime < endTime)
            {
                imprisonTower();
                yield return new WaitForSeconds(delay);
            }
        }

        void imprisonTower()
        {
            var tmpTowers = new List<TowerBase>();

            // The candidate list is rebuilt on each pass from the towers' current IsImprison
            // flags, so nothing is carried over from an earlier pass.
            for (var i = 0; i < _count; i++)
            {
                tmpTowers.Clear();

                foreach (var tower in _world.Terrain.TowerBases)
                {
                    if (TowerTypeHelper.BaseTower(tower.TowerType) && !tower.IsImprison)
                    {
                        tmpTowers.Add(tower);
                    }
                }

                if (tmpTowers.Count == 0)
                {
                    // When no eligible tower is left, the whole wave ends, not just this pass.
                    return;
                }

                var target = tmpTowers.Random();
                var imprison = Instantiate(Prefab, _world.Terrain.transform).GetComponent<ImprisonTower>();
                var imprisonTime = _imprisonTime;
                imprison.Init(imprisonTime, target);
            }
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            // Finish is signalled when the Cast animation ends, even though the wave coroutine may
            // still be running.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }
    }
}
