/*
 * Self-heal for a low-health body that is not swimming. Once HP falls under Damage1 × MaxHP, the
 * Ready, Charge and Cast animations play. Cast starts a coroutine that adds Damage2 × MaxHP each
 * second for KeepTime and then plays Finish.
 */
using System.Collections;
using Spine;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 鳄鱼回血
    /// </summary>
    public class EYuHuiXue : DirectedSkillComp
    {
        private bool _cast;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 10;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        public override bool CanRun()
        {
            // Example: with MaxHP 1000 and Damage1 0.3, the skill becomes available below 300 HP.
            // _cast is set in LogicRun, and nothing in this class clears it.
            float conditionHP = _body.MaxHP * SkillConfig.Damage1;
            return !_cast && _body.HP < conditionHP && _body.MovingType != MovingType.Swim;
        }
        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
            _cast = true;
        }

        //预备动画完成
        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        //抬起动画完成
        void Cast(SoldierAnimState state)
        {
            StartCoroutine(cast());
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, null, true);
        }

        IEnumerator cast()
        {
            float endTime = _world.WorldTime + SkillConfig.KeepTime;
            // Using <= lets a tick that lands exactly on endTime still heal. For example, Damage2
            // 0.05 on MaxHP 1000 adds 50 per tick.
            while (_world.WorldTime <= endTime)
            {
                _body.HP += SkillConfig.Damage2 * _body.MaxHP;
                yield return new WaitForSeconds(1);
            }
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null, false);
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            base.BeAttacked(attackData);
            // A kill is counted on ScorePart when a hit arrives while this skill is current and
            // the hit's Hurt would take HP to zero or below.
            if (_body.skillManager.CurrentSkill == this && _body.HP - attackData.Hurt <= 0)
            {
                _world.Part<ScorePart>().Kill_ZhuFuZhanShi();
            }
        }
    }
}
