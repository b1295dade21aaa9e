/*
 * Runs a directed skill through a four-stage animation chain (Ready, Charge, Cast, Finish), where
 * each PlayAnima callback starts the next stage. When the cast begins, the target's position is
 * stored as PredictPos. At the Cast stage a coroutine starts firing a series of target-point
 * bullets while the Cast and Finish animations carry on. Each bullet's origin comes from the
 * StartPos override.
 */
using EVLARO.Core;
using System.Collections;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    /// <summary>
    /// 114 怒火-技能
    /// </summary>
    public class TiTanAnger : DirectedSkillComp
    {
        /// <summary>
        /// 重设配置
        /// </summary>
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.FarSkill;
            Data.TriggerOnMove = true;
        }

        /// <summary>
        /// 开始释放技能
        /// </summary>
        public override void LogicRun()
        {
            _attackData.PredictPos = Target.transform.position;
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        /// <summary>
        /// 蓄力状态
        /// </summary>
        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        /// <summary>
        /// 动作效果
        /// </summary>
        private void Cast(SoldierAnimState state)
        {
            // The volley runs on CoroutineHelper rather than on this component, so it keeps going
            // on its own while the animation chain moves on to Finish.
            CoroutineHelper.Start(summon(_world));
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);

            //SFX_Skill1037_01
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1037_01");
        }

        private IEnumerator summon(BattleWorld world)
        {
            // KeepTime is read as the number of bullets. With KeepTime 4 and CallInterval[0] 0.5,
            // four bullets go out about 0.5 world-time seconds apart.
            int attackCount = NumberHelper.ToInt32(SkillConfig.KeepTime);

            for (int i = 0; i < attackCount; i++)
            {
                CreateBulletAttackData(BallisticType.TargetPoint, Target).CreateBullet();
                // The wait is measured against WorldTime, so the spacing follows battle time
                // rather than a Unity timer.
                float endTime = _world.WorldTime + SkillConfig.CallInterval[0];
                while (_world.WorldTime < endTime)
                {
                    yield return null;
                }
            }
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            // Every bullet gets its own random origin within DamageRange of the target's attacked
            // position, so a volley scatters around the target.
            return _attackData.GetTargetAttackedPos().RandomInCircle(SkillConfig.DamageRange);
        }

        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }
    }
}
