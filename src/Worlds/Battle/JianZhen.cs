/*
 * Moves the hero to a point sent with the Hero_MoveSkillCast message. A point closer than
 * DamageRange is reached by a forced walk. A farther point makes this the current skill and plays
 * the cast animation; after 0.2 seconds the body is placed there and the finish animation plays,
 * and its end closes the lifecycle and removes ridicule. The skillCasted flag marks that short
 * wait, so a message arriving during it only retargets the jump.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using EVLARO.Core;
using System.Collections;

namespace Worlds.Battle
{
    //剑阵
    public class JianZhen : DirectedSkillComp
    {
        private Vector3 EndPos;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.None;
            _world.Messenger.Add(BattleWorldMsgID.Hero_MoveSkillCast, SkillCast,10);
        }

        private void SkillCast(object obj)
        {
            // While the 0.2-second wait is pending, the new point just replaces EndPos, and
            // WaitToCast moves the body to the latest one.
            if (_body.skillManager.CurrentSkill == this&&skillCasted)
            {
                EndPos = (Vector3)obj;
                return;
            }
            else if (_body.skillManager.CurrentSkill == this && !skillCasted)
            {
                // If this skill is current but no wait is pending, its lifecycle is finished
                // before being reset to None.
                TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            }
            TriggerSoldierLifeCycle(SoldierLifeCycle.None);
            EndPos = (Vector3)obj;
            // Example: with DamageRange 100, a point 60 away is walked to, while a point 150 away
            // is jumped to.
            if (Vector3.Distance(_body.transform.position, EndPos) < SkillConfig.DamageRange)
            {
                _body.GetComponent<Worlds.Battle.Soldier.MoveComponent>().ForciblyMove(EndPos);
                return;
            }
            _body.skillManager.CurrentSkill = this;
            _body.skillManager.Add(SkillNames.JianZhen, this.Level);
            _body.moveComponent.IsMoveToEnd = true;
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, null, false);
            StartCoroutine(WaitToCast());
        }
        IEnumerator WaitToCast()
        {
            skillCasted = true;
            yield return new WaitForSeconds(0.2f);
            _body.transform.position = EndPos;
            _body.moveComponent.Stop("已经到达终点");
            skillCasted = false;
            Target = null;
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, SkillEnd, false);
        }


        private void Finish(SoldierAnimState state)
        {
            Debug.LogError("剑阵Cast");
            _body.transform.position = EndPos;
            _body.moveComponent.State = MovingState.Stop;
            skillCasted = false;
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, SkillEnd, false);
        }
        void SkillEnd(SoldierAnimState state)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            _body.gameObject.GetComponent<Soldier.EnemyComponent>().RemoveRidicule();
        }

        public override void OnDeath()
        {
            _world.Messenger.Remove(BattleWorldMsgID.Hero_MoveSkillCast, SkillCast);
        }
    }
}
