/*
 * Runs a thrown skill only on tower parts. On the main body, a level change creates the tower part
 * and sets the render type; on the part, it makes the skill an auto-running far skill. Each run on
 * the part plays Ready, Charge, Cast and Finish in turn. It fires one parabolic bullet at Target
 * on the Cast animation's Attack frame event and reports the finish from the Finish callback.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class Artillery_Incendiary : PartSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // Auto run stays off until OnLevelChange finds the body is a tower part.
            Data.AutoRun = false;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            if (_body.TowerPartBuildSkill != null)
            {
                SyncBuildOnLevelChange(_body.TowerPartBuildSkill.SkillConfig);
            }

            if (!_body.IsTowerPart)
            {
                CreateTowerPart($"{SkillConfig.GetCallConfig(0).Call}塔部件", false, TowerChildRenderOrder.Spine3);
                BattleRenderHeight height = _body.GetComponent<BattleRenderHeight>();
                if (height != null)
                {
                    height.RenderType = RenderType.塔上兵;
                }
            }
            else
            {
                Data.AttackType = SkillAttackType.FarSkill;
                Data.AutoRun = true;
            }
        }

        public override void LogicRun()
        {
            // The main body does nothing when run; only the part attacks.
            if (!_body.IsTowerPart)
            {
                return;
            }

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge, false, false));
        }

        void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast, false, false));
        }

        void Cast(SoldierAnimState state)
        {
            // The handler is set just before Cast, so the bullet leaves on that animation's Attack
            // event.
            _body.SpineController.OnFrameEvent = OnFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish, false, false));
        }

        void OnFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.Attack)
            {
                BulletAttackData atkData = CreateBulletAttackData(BallisticType.Parabola, Target, 0f, true, false);
                // When no attack data can be built for Target, the event is ignored and no bullet
                // is fired.
                if (atkData == null)
                {
                    return;
                }

                if (atkData.SkillConfig == null)
                {
                    // Falls back to this skill's config when the built data carries none.
                    atkData.SkillConfig = SkillConfig;
                }
                // Adds 0.05 s to the flight time; for example, 0.6 s becomes 0.65 s.
                atkData.MoveTime += 0.05f;
                atkData.CreateBullet(ReFindEnemy: true);

            }
        }

        void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, (SoldierAnimState s) =>
            {
                TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            }, false, false));
        }

        public override Vector3 GetEndPos(SoldierBase tar, ref float moveTime, out float gravity)
        {
            // Lands at the base end point minus the target's attacked local position. tar is
            // dereferenced, so a target is required.
            return (base.GetEndPos(tar, ref moveTime, out gravity)-tar.GetAttackedLocalPos());
        }
    }
}
