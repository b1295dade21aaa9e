/*
 * Skill limited to the soldier's own faction and never run automatically. On a SkillAttack frame
 * event it builds target-point attack data with the skill's Power, aims it at its own soldier and
 * spawns the bullet, which starts at the "BeBorn3" bone.
 */
using System.Collections.Generic;
using EVLARO.Core;
using Spine;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 【镜像水京】
    /// </summary>
    public class JingXiangShuiJing : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.Factions = new List<Faction> {_body.Faction};
            Data.AutoRun = false;
        }

        public override void OnFrameEvent(SpineAnimFrameEventName arg1)
        {
            base.OnFrameEvent(arg1);
            if (arg1 == SpineAnimFrameEventName.SkillAttack)
            {
                // Only SkillComp, Origin, BallisticType and Power are filled in here; Target is
                // set just below.
                BulletAttackData bulletAttackData = new BulletAttackData {SkillComp = this, Origin = _body, Target = null, BallisticType = BallisticType.TargetPoint,Power = Power};
                if (bulletAttackData == null)
                {
                    return;
                }

                bulletAttackData.Target = _body;
                bulletAttackData.CreateBullet(null, false, null, true);
            }
        }

        public override Vector3 StartPos(BulletAttackData atkData)
        {
            bool anchor = false;
            // anchor is passed by ref and its result is not used.
            return _body.GetBoneNodePos("BeBorn3", ref anchor);
        }
    }
}
