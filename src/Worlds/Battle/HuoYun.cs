/*
 * Drops a fire projectile onto the target from the sky. LogicRun starts the Next coroutine chain
 * of Ready, then Charge, then Cast, then Finish. Cast fills _attackData for a straight-line
 * ballistic and creates the bullet, or stops the skill when no attack data results. StartPos
 * places the bullet's spawn point above the target and off to one side. OnMoveEnd applies the
 * general attack and the buffs, then destroys the bullet.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class HuoYun : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        void Cast(SoldierAnimState state)
        {
            SetAttackData(BallisticType.Beline);
            // When SetAttackData leaves no attack data, the skill stops and no animation follows.
            if (_attackData == null)
            {
                StopSkill(false);
                return;
            }
            _attackData.CreateBullet(null, false,null,true);

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            Vector3 endPos = _attackData.GetTargetAttackedPos();
            // The integer Range gives an x offset of 100 to 199. The y offset is sqrt(3) times x,
            // so the path falls at 60 degrees; x 100 gives y of about 173.2.
            int xDistance = Random.Range(100, 200);
            float yDistance = Mathf.Sqrt(3 * xDistance * xDistance);
            // The spawn point is on the far side of the target from the caster: a target to the
            // caster's right gets a spawn point further right.
            if (endPos.x > _attackData.Origin.transform.position.x)
            {
                return new Vector3(endPos.x + xDistance, endPos.y + yDistance, endPos.z);
            }
            else
            {
                return new Vector3(endPos.x - xDistance, endPos.y + yDistance, endPos.z);
            }
        }

        void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }

        /// <summary>
        /// Damage and buffs are applied from the component's _attackData, not from the attackData
        /// parameter.
        /// </summary>
        protected void OnMoveEnd(BulletAttackData attackData, GameObject bullte)
        {
            _attackData.GeneralAttack();
            AddBuffFromSoldier();

            CoroutineHelper.Start(DestroyBullte(bullte));
        }
    }
}
