/*
 * Runs a far skill that stores the target's position, then plays ready, charge and cast with a
 * sound. On the cast's SkillAttack frame it fires a "HuoQiu" target-point bullet and a shadow
 * effect at the bullet's position. When the cast ends it plays finish.
 */
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class ShenShouShiHuo : DirectedSkillComp
    {
        public Vector3 targetPos;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }
        public override void LogicRun()
        {
             // Target must be set when LogicRun runs, since its transform is read directly.
             targetPos=  Target.transform.position;
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge, false);
            AudioManagerSource.I.PlayAsync("SFX_Skill1107_01"); 
        }
        void Charge(SoldierAnimState state)
        {
             PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast, false);         
        }
        void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));

        }

        public override bool SetAttackData(BallisticType ballisticType = BallisticType.None)
        {
            // Refuses only when the body is dead, keeping the earlier _attackData.
            if (_body.IsDeath)
                return false;

            _attackData = CreateBulletAttackData(ballisticType);
            return true;
        }
        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                SetAttackData(BallisticType.TargetPoint);
    
                SkillConfig.BulletName = "HuoQiu";
                _attackData.CreateBullet(null, false, null, false);
                ShowFX();
            }
        }
        void ShowFX() {
            Vector3 BulletPos = Vector3.zero;
            // The shadow is shown only if a bullet was actually created. It plays at the bullet's
            // position with a zero second point and a duration argument of 3.
            if (_attackData.Bullet!=null)
            {
                BulletPos = _attackData.Bullet.transform.position;
                Vector3 Target = Vector3.zero;

                PlayFXRota(PrefabType.Bullet,"HuoQiu_Shadow", BulletPos, Target, 3);
            }
        }
        
        void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null, false);
        }

    }
}
