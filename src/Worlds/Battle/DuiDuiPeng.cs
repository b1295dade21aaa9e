/*
 * Acts as a death effect: when its soldier dies for any reason other than its lifetime running
 * out, it places a bullet at the body's position as an explosion and plays a sound. It is set up
 * as a summon-type skill that does not run by itself and may trigger with no enemy present.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class DuiDuiPeng : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.AutoRun = false;
        }
        public override void OnLevelChange()
        {
            base.OnLevelChange();
        }

        /// <summary>
        /// Builds fresh attack data with no target, creates its bullet, then moves the bullet to
        /// EndPos. When Fly is set, the bullet is raised a further 120 units.
        /// </summary>
        public void CreateBoom(Vector3 EndPos, bool Fly = false)
        {
            _attackData = new BulletAttackData();
            _attackData.SkillComp = this;
            _attackData.Origin = _body;
            _attackData.Target = null;
            _attackData.TagetIsFly = Fly;
            _attackData.BallisticType = BallisticType.TargetPoint;
            _attackData.CreateBullet(null, false, null, true);
            _attackData.Bullet.transform.position = EndPos;
            if (Fly) 
            {
                //aoe爆炸表现
                _attackData.Bullet.transform.position += new Vector3(0, 120, 0);
            }
            AudioManagerSource.I.PlayAsync("SFX_Skill1098_01");
        }
        public override void OnDeath()
        {
            base.OnDeath();
            // TimeEnd deaths skip the explosion, so soldiers that simply expire leave without one.
            if (_body.DeathInfo.Type!=DeathType.TimeEnd)
            {
                CreateBoom(_body.transform.position, false);
                CoroutineHelper.Start(_body.DestroyBodyBlood());
            }
        }
    }
}
