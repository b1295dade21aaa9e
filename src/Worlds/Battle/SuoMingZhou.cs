/*
 * Ranged skill that can trigger while moving. It chains the Ready, Charge, Cast and Finish
 * animations, with a sound at Charge. At Cast it rebuilds straight-line attack data and fires a
 * bullet.
 */
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    // 近战技能/索命咒
    public class SuoMingZhou : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.TriggerOnMove = true;
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
            ///播放语音
            AudioManagerSource.I.PlayAsync("SFX_Skill1033_01");
        }

        private void Cast(SoldierAnimState state)
        {
            // 重新设置一次攻击数据
            SetAttackData(BallisticType.Beline);
            // When no attack data can be built, the skill stops here, so neither the Cast nor the
            // Finish animation plays.
            if (_attackData == null)
            {
                StopSkill();
                return;
            }
            // 创建子弹
            _attackData.CreateBullet();
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }
    }
}
