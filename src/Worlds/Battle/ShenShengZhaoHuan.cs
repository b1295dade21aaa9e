/*
 * Summon skill. Charge starts an async search for a random road point and plays the charge
 * animation; once a point is found, a bullet with no ballistic type is created starting there.
 * When the bullet's movement ends, Cast and Finish play. A failed search stops the skill instead.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class ShenShengZhaoHuan : DirectedSkillComp
    {
        private RandomRoadPoint roadRandom;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.TriggerOnMove = true;
            Data.TriggerOnNoEnemy = true;
            Data.AttackType = SkillAttackType.Summon;
        }

        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state) 
        {
            Summon();

            // This animation gets no completion callback, so the sequence resumes only through
            // OnMoveEnd.
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, null, true);
        }

        private void Cast(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
        }

        private void Finish(SoldierAnimState state) 
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish);
        }

        private async void Summon()
        {
            // Stored in a field because StartPos reads roadRandom.Pos when the bullet is created.
            roadRandom = await _body.RandomRoadPoint();
            if (roadRandom == null || !roadRandom.Suc)
            {
                //随机失败，结束逻辑
                Debug.Log("[ShenShengZhaoHuan]随机点失败");
                StopSkill ();
                return;
            }

            //创建召唤入口
            BulletAttackData attackData = CreateBulletAttackData(BallisticType.None, null, 0, true, false);
            if (attackData == null)
            {
                Debug.LogError("[ShenShengZhaoHuan]创建召唤入口失败");
                return;
            }
            attackData.CreateBullet();
            attackData.OnMoveEnd = OnMoveEnd;
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            return roadRandom.Pos;
        }

        private void OnMoveEnd(BulletAttackData attackData, GameObject obj)
        {
            // The state passed here is ignored by Cast, which always plays the Cast animation.
            Cast(SoldierAnimState.DirectedSkill_Finish);
        }
    }
}
