/*
 * Near-combat strike. LogicRun locks the target and this body together as near-attack enemies and
 * chains the Ready, Charge and Cast animations. When the Cast animation ends, damage is dealt
 * according to the target's LifeLevel, and then the Finish animation plays.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    // 近战增益技能/开扫
    public class Skill_TuLuZhe_1 : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NearCommonAttack;
            // With Fly removed from the skill's moving types, flying soldiers are no longer among
            // the accepted types.
            Data.MovingTypes.Remove(MovingType.Fly);
        }
        public override void LogicRun()
        {

            // Registering this body as a near enemy of the target and setting NearAttackEnemy on
            // both sides pairs the two soldiers for the duration of the strike.
            this.Target.enemyComponent.Add(_body, SoldierEnemyType.Near);

            Target.enemyComponent.NearAttackEnemy = _body;
            _body.enemyComponent.NearAttackEnemy = Target;

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, true));
        }
        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, OnAnimPlayEnd));
            
            AudioManagerSource.I.PlayAsync(string.Format("SFX_Skill{0}_01",(int)this.ID));
        }

        private void OnAnimPlayEnd(SoldierAnimState obj)
        {
            SetAttackData(BallisticType.None);

            if (this.Target != null)
            {
                // Example: a target with LifeLevel 3 takes Damage1, and one with LifeLevel 5 or
                // higher takes Damage2.
                if (Target.Config.LifeLevel < 5)
                {
                    _attackData.SkillAttack(SkillConfig.Damage1, false, false);
                }
                else
                {
                    _attackData.SkillAttack(SkillConfig.Damage2, false, false);
                }

            }
            
          
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }
    }
}
