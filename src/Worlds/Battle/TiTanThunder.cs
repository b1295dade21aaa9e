/*
 * A summon skill that plays a Ready and Charge animation and then locks random base towers in
 * waves, spawning the Lightning prefab's ImprisonTower component on each. SilenceNum sets how many
 * towers each wave tries to lock and KeepTime how long each lock lasts; both are cached in
 * LogicRun. The wave coroutine started at Cast runs one wave, waits three seconds, and repeats
 * while world time is below the CallAlive[0] limit. The Cast animation runs independently, and its
 * end triggers the Finish life-cycle step and the Finish animation.
 */
using UnityEngine;
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;

namespace Worlds.Battle
{
    /// <summary>
    /// 112 落雷
    /// </summary>
    public class TiTanThunder : DirectedSkillComp
    {
        [Header("锁定的塔防prefab")]
        public GameObject Lightning;
        private int _count;
        /// <summary>
        /// The lock duration passed to every ImprisonTower.Init call, copied from KeepTime in
        /// LogicRun.
        /// </summary>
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
            //SFX_Skill1038_01
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1038_01");

            float time = (float)SkillConfig.CallAlive[0];
            // A fixed three-second gap between waves. WaitForSeconds counts scaled Unity time,
            // while the stop test reads WorldTime.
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
            // One list is reused across every pass of a wave to hold the towers that are still
            // eligible.
            var tmpTowers = new List<TowerBase>();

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

                // An empty candidate list stops the wave early, so a wave may lock fewer than
                // _count towers.
                if (tmpTowers.Count == 0)
                {
                    return;
                }

                var target = tmpTowers.Random();
                // Each lock is a new instance parented under the terrain, and its target is handed
                // over through Init.
                var imprison = Instantiate(Lightning, _world.Terrain.transform).GetComponent<ImprisonTower>();
                var imprisonTime = _imprisonTime;
                imprison.Init(imprisonTime, target);
            }
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }
    }
}
