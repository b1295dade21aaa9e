/*
 * Casts a lingering buff zone. The Ready, Charge, Cast and Finish animations are chained with Next
 * coroutines. Cast sends a TargetPoint bullet through the world messenger, but only when the
 * target is still alive. When the bullet lands, OnMoveEnd reuses the bullet object as the zone and
 * starts castBuff. castBuff repeatedly applies buffs to soldiers inside the zone until its
 * lifetime ends, then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    // 守护咒
    public class ShouHuZhou : DirectedSkillComp
    {


        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;

            //语音
            if (Level < 2)
            {
                // The voice clip name is built from the integer skill ID; for example, an ID of 5
                // gives "VO_Skill5_01". It plays only while Level is below 2.
                AudioManagerSource.I.PlayAsync(string.Format("VO_Skill{0}_01", (int)ID));
            }

        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            SetAttackData(BallisticType.TargetPoint);
            // If the target is missing or dead, no bullet is sent, but the Cast animation below
            // still runs and leads into Finish.
            if (_attackData.Target != null && !_attackData.Target.IsDeath)
            {
                _attackData.OnMoveEnd = OnMoveEnd;
                _world.Messenger.Broadcast(BattleWorldMsgID.BullteAttack, _attackData);
            }
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }
        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }
        protected void OnMoveEnd(BulletAttackData attackData, GameObject bullte)
        {
            // The bullet is placed at the attacked position of the stored _attackData target, not
            // at a position taken from the attackData parameter.
            bullte.transform.position = _attackData.GetTargetAttackedPos();
            bullte.GetComponent<BulletDayNight>().Init();
            bullte.SetActive(true);
            // The buff list, pulse interval (Cd), moving types and range all come from the
            // GuangSun config at this skill's level. Only the lifetime comes from this skill's own
            // config.
            SkillConfig skilConfig = GlobalConfig.GetSkillConfig(SkillNames.GuangSun, Level);
            AudioManagerSource.I.PlayAsync(string.Format("SFX_Skill{0}_01", 2093));

            CoroutineHelper.Start(castBuff(bullte.transform.position, skilConfig.BuffId, bullte, skilConfig));
        }

        IEnumerator castBuff(Vector3 point, List<int> buffIds, GameObject bullte, SkillConfig skilcfg)
        {
            var lifeTime = this.SkillConfig.CallAlive[0];

            var delay = skilcfg.Cd;
            var alertFactions = Data.Factions.ToArray();
            var alertMovingState = skilcfg.MovingTypes.ToArray();
            var range = skilcfg.DamageRange;

            // The end time is measured in world time, but the wait between pulses uses Unity's
            // scaled seconds. Example: with a lifetime of 6 and a Cd of 2, starting at world time
            // 10, pulses run while world time is below 16.
            float endTime = _world.WorldTime + lifeTime;

            while (_world.WorldTime < endTime)
            {
                var soldiers = AttackCompute.OverlapEllipseSoldier(range, point, alertFactions, alertMovingState);
                foreach (SoldierBase soldier in soldiers)
                {
                    foreach (int id in buffIds)
                    {
                        // Each buff ID is applied to each soldier found in the ellipse on every
                        // pulse, credited to this body and this skill ID.
                        soldier.buffManager.AddFromSoldier(_body, ID, id);
                    }
                }
                yield return new WaitForSeconds(delay);
            }

            Destroy(bullte);
        }
    }
}
