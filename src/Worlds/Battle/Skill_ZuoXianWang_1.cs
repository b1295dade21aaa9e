/*
 * Near-combat execute skill. It pairs this body with its target as near-attack enemies and plays
 * the Ready, Charge and Cast animations, with a sound at Charge. When the Cast animation ends, it
 * kills a low-level target outright or makes a general attack on a stronger one, then plays
 * Finish.
 */
using UnityEngine;
using EVLARO.Core;
using System.Collections.Generic;

namespace Worlds.Battle
{
    // 近战技能/轰杀
    public class Skill_ZuoXianWang_1 : DirectedSkillComp
    {

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NearCommonAttack;
            Data.MovingTypes.Remove(MovingType.Fly);
        }

        public override void LogicRun()
        {
            // Same pairing as the other near skills: the target lists this body as a near enemy,
            // and each side records the other in NearAttackEnemy.
            this.Target.enemyComponent.Add(_body, SoldierEnemyType.Near);

            Target.enemyComponent.NearAttackEnemy = _body;
            _body.enemyComponent.NearAttackEnemy = Target;

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, true));


        }
        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));

            AudioManagerSource.I.PlayAsync(string.Format("SFX_Skill301_03"));
        }

        private void Cast(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, OnAnimPlayEnd));
        }

        private void OnAnimPlayEnd(SoldierAnimState obj)
        {
            if (this.Target != null)
            {
                // A LifeLevel below 5 (for example 4) calls the target's OnDeath directly with
                // OtherKill, credited to this body's index and skill ID, so no damage is
                // calculated. A LifeLevel of 5 or more makes a normal general attack instead.
                if (Target.Config.LifeLevel < 5)
                {
                    Target.OnDeath(_body.SoldierIndex, DeathType.OtherKill, ID);

                }
                else
                {
                    SetAttackData(BallisticType.None);
                    _attackData?.GeneralAttack();
                }

            }
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }
    }
}
