/*
 * Teleport skill. It can trigger while moving or with no enemy around. It chains Ready, Charge,
 * Cast and Finish animations. Charge plays a sound, and Cast flashes the body forward by MoveDis
 * and shows an effect.
 */
using EVLARO.Core;
using UnityEngine;
using PelneVik;
using Worlds.Battle;

namespace Worlds.Battle
{
    // 瞬移
    public class ShunYi : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;

            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
            ///播放语音
            AudioManagerSource.I.PlayAsync("SFX_Skill1002_01");
        }

        private void Cast(SoldierAnimState state)
        {
            _body.moveComponent.Flash(SkillConfig.MoveDis);
            // The effect is spawned at the body's attacked local position, and its completion
            // callback destroys the effect's own GameObject.
            PlayFX(PrefabType.Bullet, ID.ToString(), _body.GetAttackedLocalPos(), null, fx => Destroy(fx.gameObject));            
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);

        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }
    }
}
