/*
 * Plays a night-raid explosion on a soldier. Boom makes this the current skill, plays the
 * animation and sound, and kills the soldier at once. When the animation completes, it asks the
 * guard tower to show its guard effect at the BeBorn bone for the given position id, then
 * broadcasts CorpseDisappear.
 */
using Spine;
using UnityEngine;
using EVLARO.Core;

namespace Worlds.Battle
{
    //夜袭（爆炸效果）
    public class NightRaidBoom : SkillComp
    {
        private GuardTower _guardTower;
        private int _posid;

        public override void ResetConfig(SoldierBase body, BattleWorld world,
            SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NightRaid;
        }


        public void Boom(GuardTower guardTower, int posid)
        {
            _body.skillManager.CurrentSkill = this;
            var trackEntry = _body.SpineController.Graphic.AnimationState.SetAnimation(0, "1087", false);
            AudioManagerSource.I.PlayAsync("SFX_Skill1087_01");
            // The guard tower and position id are stored for Anima_Complete, which runs when the
            // animation track completes.
            trackEntry.Complete += Anima_Complete;
            _guardTower = guardTower;
            _posid = posid;
            // Death is triggered right after the animation is set, with DeathType.OtherKill
            // attributed to this skill.
            _body.OnDeath(0, DeathType.OtherKill, SkillNames.NightRaidBoom);
        }
        
        private void Anima_Complete(TrackEntry trackEntry)
        {
            _guardTower.ShowGuardEffect(_body.SpineController.GetBoneWorldPos("BeBorn"), _posid);
            _world.Messenger.Broadcast(BattleWorldMsgID.CorpseDisappear, _body);
        }
    }
}
