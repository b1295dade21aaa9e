/*
 * Ranged common attack that lobs a parabolic bullet at the target. LogicRun turns the body to face
 * the target, plays one of two throw animations with a matching sound, and stretches the animation
 * to fit the far attack speed. It then prepares parabolic attack data. The Spine Attack frame
 * event spawns the bullet, and when the bullet arrives at a living target an explosion effect
 * plays there. The animation's Complete event ends the skill's life cycle.
 */
using EVLARO.Core;
using Spine;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 发财砲
    /// </summary>
    public class AttackThrowFaCai : SkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarCommonAttack;
            // Only the offensive side may fire this while moving; other factions keep the base
            // setting.
            if (_body.Faction == Faction.Offensive)
            {
                Data.TriggerOnMove = true;
            }
        }
        bool active
        {
            get
            {
                // The skill stands down whenever the enemy component reports a near attack, so
                // this ranged throw does not run at melee range.
                if (_body.enemyComponent.IsInNearAttack)
                {
                    return false;
                }

                return true;
            }
        }
        public override bool IsActive()
        {
            if (!base.IsActive())
            {
                return false;
            }
            return active;
        }

        public override void LogicRun()
        {
            _body.SpineController.OnFrameEvent = onFrameEvent;

            // When the target is to the left, the skeleton is mirrored and the current animation
            // is marked as flipped; otherwise the default facing is restored.
            if (_body.transform.position.x > Target.transform.position.x)
            {
                _body.SpineController.Graphic.Skeleton.ScaleX = -1;
                _body.SpineController.CurrentAnimFlip = true;
            }
            else
            {
                _body.SpineController.Graphic.Skeleton.ScaleX = 1;
                _body.SpineController.CurrentAnimFlip = false;
            }

            // Integer Random.Range excludes its max, so randId is 1 or 2, and it picks the
            // animation variant and the sound variant together.
            int randId = UnityEngine.Random.Range(1, 3);
            TrackEntry trackEntry = _body.SpineController.Graphic.AnimationState.SetAnimation(0, $"General/AttackThrow{randId}_S", false);
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill234_0{randId}");

            trackEntry.Complete += onAnimPlayEnd;

            //计算攻击间隔
            float timeScale = 1;
            float attackSpeed = _body.FarAttackSpeed;
            // A TimeScale above 1 speeds playback up. Example: a 1.2 s animation with
            // FarAttackSpeed 0.8 gives timeScale 1.5, so it finishes in 0.8 s. Animations already
            // shorter than the attack speed keep timeScale 1 and are not slowed down.
            if (trackEntry.Animation.Duration > attackSpeed)
            {
                timeScale = trackEntry.Animation.Duration / attackSpeed;
            }

            trackEntry.TimeScale = timeScale;

            // The bullet name is set just before SetAttackData, which builds the parabola attack
            // data that the frame event later fires.
            this.SkillConfig.BulletName = "AttackThrow2_S_ZiDan";
            SetAttackData(BallisticType.Parabola);
        }
        public override void OnAttackOtherDeath(BulletAttackData attackData)
        {
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            // Only the Attack frame event spawns the bullet, and CreateBullet uses the _attackData
            // prepared in LogicRun.
            if (obj == SpineAnimFrameEventName.Attack)
            {
                _attackData.CreateBullet(null);
            }
            _attackData.OnMoveEnd += BulletMoveEnd;
        }

        private void BulletMoveEnd(BulletAttackData AttackData, GameObject arg2)
        {
            Vector3 pos = Vector3.zero;
            // No explosion plays when the target is gone or dead. Otherwise the effect appears at
            // the target's hit point, keeps the bullet's local rotation, receives 2f and is
            // parented to the target together with its BattleRenderHeight.
            if (AttackData.Target != null && !AttackData.Target.IsDeath)
            {
                pos = AttackData.Target.GetAttackedLocalPos();
            }
            else
            {
                return;
            }
            Vector3 rota = AttackData.Bullet.transform.localEulerAngles;
            BattleRenderHeight brh = AttackData.Target.GetComponent<BattleRenderHeight>();
            AttackData.SkillComp.PlayFXRota(PrefabType.Bullet, "AttackThrow2_Explode_FaCai", pos, rota, 2f, AttackData.Target.transform, brh);
        }

        void onAnimPlayEnd(TrackEntry trackEntry)
        {
            // Complete can fire after another skill has become current. Finishing then would end
            // the wrong skill, so the life cycle only advances while this skill is still current.
            if (_body.skillManager.CurrentSkill != this)
            {
                return;
            }
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
