/*
 * Runs a ranged skill as a ready, charge and cast animation chain, and fires one target-point
 * bullet when the cast animation reaches its SkillAttack frame. LogicRun saves the current target
 * and its position before the chain starts. If Target has been lost by the attack frame, the
 * bullet is moved onto the saved soldier, or onto the saved point when that soldier is gone too. A
 * Resurrection frame event summons one soldier of the first configured call type at the body's
 * "Resurrection" bone, on the body's own route. FindEnemy gives a target only to offensive-faction
 * bodies.
 */
namespace Worlds.Battle
{

    public class FangJianBei : DirectedSkillComp
    {
        /// <summary>
        /// Target position saved in LogicRun; the bullet is placed here when both Target and
        /// LogicTarget are null at the attack frame.
        /// </summary>
        private UnityEngine.Vector3 LogicPos;

        /// <summary>
        /// Target saved in LogicRun so the attack frame can still aim at it after Target has been
        /// cleared.
        /// </summary>
        private SoldierBase LogicTarget;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void LogicRun()
        {
            base.LogicRun();
            // Assumes Target is set when LogicRun runs, since its transform is read on the next
            // line.
            LogicTarget = Target;
            LogicPos = Target.transform.position;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            // Attack data is built before the frame handler is attached, so the SkillAttack frame
            // only has to spawn the bullet.
            SetAttackData(BallisticType.TargetPoint);
            // Replaces any earlier frame callback on the spine controller, so only this handler
            // receives the cast animation's frames.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd));
        }

        public override bool SetAttackData(BallisticType ballisticType = BallisticType.None)
        {
            // A dead body builds no attack data and reports false.
            if (_body.IsDeath) return false;
            _attackData = CreateBulletAttackData(ballisticType, null, 0, true);
            return true;
        }

        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                _attackData.CreateBullet(null, false, null, true);
                skillCasted = true;
                // The bullet is moved only when Target is null by this frame. For example, if the
                // target dies mid-cast the bullet jumps to LogicTarget's position, and with no
                // saved soldier it goes to LogicPos.
                if (Target == null && _attackData.Bullet != null)
                {
                    if (LogicTarget != null) _attackData.Bullet.transform.position = LogicTarget.transform.position;
                    else _attackData.Bullet.transform.position = LogicPos;
                }
            }
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            // The end of the cast animation closes the skill lifecycle with Finish.
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        public override void OnFrameEvent(SpineAnimFrameEventName arg1)
        {
            base.OnFrameEvent(arg1);
            if (arg1 == SpineAnimFrameEventName.Resurrection)
            {
                var flag = false;
                // flag is passed by ref to the bone lookup, but its value is not checked
                // afterwards.
                var pos = _body.GetBoneNodePos("Resurrection", ref flag);
                // The summoned soldier reuses the body's terrain path and its path and road IDs.
                // Its path index is looked up from the bone position, so it starts from the
                // nearest point on that same route.
                var data = new SummonSoldier
                {
                    pos = pos,
                    Call = SkillConfig.Call[0],
                    CallNum = 1,
                    TerrainPath = _body.TerrainPath,
                    PathID = _body.PathID,
                    RoadID = _body.RoadID,
                    CurPathIdx = SoldierBase.FindPathIndex(_body.TerrainPath, pos),
                    playIdleAnima = true
                };
                Summon(data);
            }
        }

        public override SoldierBase FindEnemy()
        {
            SoldierBase soldier = null;
            // Non-offensive bodies never get a target from this override.
            if (_body.Faction != Faction.Offensive)
            {
                return soldier;
            }

            // Sorted by distance to self, so element 0 is the nearest soldier in range.
            var range = RangeSoldiers(SoldierSortType.SelfDistance, false);
            if (range.Count > 0)
            {
                soldier = range[0].soldier;
            }
            return soldier;
        }
    }
}
