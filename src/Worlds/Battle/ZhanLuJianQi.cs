/*
 * Runs a near-range skill that first records the target's hit position, then chains its Ready,
 * Charge and Cast animations through Next coroutines. At Cast it plays a voice line named after
 * the numeric skill ID and takes over the body's spine frame event. On the SkillAttack frame it
 * fires a straight-line bullet that carries this skill and its config, and adds the skill's buffs.
 * The lifecycle finishes when the Cast animation ends.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class ZhanLuJianQi : DirectedSkillComp
    {
        private PRDRandom PRDRandom = new PRDRandom();

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NearSkill; // 攻击类型
        }

        bool skillCasted;



        public override void LogicRun()
        {
            base.LogicRun();
            // Target is read here with no null check, so LogicRun must only run while a target is
            // set.
            LastAttackPos = Target.GetAttackedPos();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"VO_Skill{(int)ID}_1");
            // Assigning the handler replaces any earlier frame-event handler on the body.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
        }

        private void onFrameEvent(SpineAnimFrameEventName eventName, SkillNames skillId)
        {
            if (eventName == SpineAnimFrameEventName.SkillAttack)
            {
                skillCasted = true;
                SetAttackData(BallisticType.Beline);
                _attackData.SkillComp = this;
                // SkillConfig is filled only when the attack data has none, so a config already
                // set by SetAttackData is kept.
                _attackData.SkillConfig ??= SkillConfig;
                _attackData.CreateBullet();
                AddBuffFromSoldier();
            }
        }

        /// <summary>
        /// 释放技能
        /// </summary>
        private void CastSkill()
        {
            if (Target == null || Target.IsDeath)
            {
                return;
            }

            if (Random.Range(0f, 1f) < SkillConfig.Probability)
            {
                // 如果敌人的生命等级小于5，那么该目标直接死亡
                if (Target.Config.LifeLevel < 5)
                {
                    Target.OnDeath(_body.SoldierIndex, DeathType.OtherKill, ID);
                    return;
                }

                //目标单位遭受伤害
                SetAttackData(BallisticType.None);
                _attackData?.SkillAttack(SkillConfig.Damage1, true, false, true);
            } else
            {
                //目标单位遭受伤害
                SetAttackData(BallisticType.None);

                _attackData?.SkillAttack(SkillConfig.Damage1, true, false, true);
            }
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
