/*
 * Summon-type skill aimed at the caster's own faction, which may trigger with no enemy present and
 * while moving. It chains the ready, cast and finish animations. On the cast animation's
 * SkillAttack frame it creates a bullet targeting the caster itself.
 */
using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{

    public class RangeAcceleration : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            this.Data.AttackType = SkillAttackType.Summon;

            this.Data.TriggerOnNoEnemy = true;
            this.Data.TriggerOnMove = true;

            // Uses _body, so it must come after base.ResetConfig; this limits the skill's factions
            // to the body's own.
            this.Data.Factions = new List<Faction>() { _body.Faction };
        }
        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Cast));
        }

        void Cast(SoldierAnimState state)
        {
            // Assignment replaces any frame callback already set on the controller.
            _body.SpineController.OnFrameEvent = onFrameEvent;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }


        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                BulletAttackData bullData = CreateBulletAttackData();

                // When no bullet data is created, the method returns early and the sound below is
                // skipped as well.
                if (bullData == null)
                    return;
                
                bullData.Target = _body;

                bullData.CreateBullet();
            }
            // Plays for every frame event that reaches here, not only SkillAttack, using a sound
            // name built from the numeric skill ID.
            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
        }

        void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }
    }
}
