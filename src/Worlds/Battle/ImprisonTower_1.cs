/*
 * Casts a balloon imprisonment on the nearest base towers. LogicRun starts the Next chain of
 * Ready, then Charge, then Cast. At Cast, it collects the terrain's tower bases whose type passes
 * TowerTypeHelper.BaseTower and sorts them by distance from this component. For each of the
 * nearest _count bases, it instantiates Prefab under the terrain and initializes its ImprisonTower
 * with _imprisonTime and that base. _count and _imprisonTime are refreshed from SilenceNum and
 * KeepTime on each level change.
 */
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    /// <summary>
    /// 气球监禁术塔
    /// </summary>
    public class ImprisonTower_1 : DirectedSkillComp
    {
        public GameObject Prefab;

        int _count;
        float _imprisonTime;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();

            _count = SkillConfig.SilenceNum;
            _imprisonTime = SkillConfig.KeepTime;
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        void Cast(SoldierAnimState state)
        {
            callSkill();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast,onAnimPlayEnd));
        }

        void callSkill() 
        {
            List<TowerBase> towerBases = new List<TowerBase>();
            foreach (var b in _world.Terrain.TowerBases)
            {
                if (TowerTypeHelper.BaseTower(b.TowerType))
                {
                    towerBases.Add(b);
                }
            }

            // Distances are truncated to int, so towers within the same whole unit compare as
            // equal and their order among themselves is not fixed.
            towerBases.Sort((l, r) =>
               (int)((transform.position - l.transform.position).magnitude) -
               (int)((transform.position - r.transform.position).magnitude));

            // Only the first _count entries get a prefab: a _count of 3 with 5 bases uses 3, fewer
            // bases than _count uses all of them, and 0 uses none.
            for (int _i = 0; _i < towerBases.Count; _i++)
            {
                if (_i < _count)
                {
                    var _towerBase = towerBases[_i];
                    var _pre = Object.Instantiate(Prefab, _world.Terrain.transform).GetComponent<ImprisonTower>();
                    _pre.Init(_imprisonTime, _towerBase);
                }
            }
            // The sound clip name is built from the numeric value of ID.
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill" + (int)ID + "_01");


        }
        void onAnimPlayEnd(SoldierAnimState obj)
        {
            // The lifecycle is finished before the Finish animation chain starts.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }
    }
}
