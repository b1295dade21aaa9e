/*
 * Runs a near skill that plays ready and charge, then holds the cast animation for KeepTime
 * seconds before playing finish. Each SkillAttack frame event starts a looping sound and damages
 * soldiers of the configured factions and moving types inside an ellipse around bone "Skill_1106".
 * Targets that dodge, are invincible or are dead are skipped. The AudioSource is added once on
 * level change and stopped when the hold ends or the body dies.
 */
using EVLARO.Core;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class ShenShouDaoZhen : DirectedSkillComp
    {
        AudioSource audio=null;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.NearSkill; 
           
        }
        public override void OnLevelChange()
        {
            base.OnLevelChange();

            if (audio == null) {
                // Added only once, here. PlayAudio, CastEnd and OnDeath all use it, so
                // OnLevelChange must run before the skill does.
                audio = gameObject.AddComponent<AudioSource>();
            } 
        }
        void PlayAudio()
        {
            string path = "ArtResources/Audio/SFX_ShenShouDaoZhen.mp3" ;
            this.audio.loop = true;
            AddressablesHelper.SetAudioClipPath(audio, path);
            this.audio.volume = Worlds.GameMap.GameRecordDatas.RecordDatas.SoundVolume;
            this.audio.Play();
        }
        public override void LogicRun()
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge, false);
        }
        void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast, false);
        }
        void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = onFrameEvent;
            // No end callback is given, so CastEnd's timer alone decides when the cast gives way
            // to the finish animation.
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, null, true);
            
            StartCoroutine(CastEnd());
        }
        IEnumerator CastEnd() 
        {
            // WaitForSeconds counts scaled Unity time, not the world clock used elsewhere.
            yield return new WaitForSeconds(SkillConfig.KeepTime);
            audio.Stop();
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null, false);
        }
        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                CastHit();
            }
        }

        /// <summary>
        /// Only stops the looping sound.
        /// </summary>
        public override void OnDeath()
        {
            audio.Stop();
        }

        void CastHit() {
            // Each hit event restarts the looping clip, with volume taken from the saved sound
            // setting.
            PlayAudio();
            var atkTarget = _body.SpineController.GetBoneWorldPos("Skill_1106");
            Faction[] faction = Data.Factions.ToArray();
            MovingType[] movingType = SkillConfig.MovingTypes.ToArray();
            var targets = AttackCompute.OverlapEllipseSoldier(SkillConfig.DamageRange,atkTarget, faction, movingType);
            for (int i = 0; i < targets.Count; i++)
            {
                var effectdata = new BulletAttackData();
                effectdata.Target = targets[i];
                effectdata.Skill = SkillNames.ShenShouDaoZhen;
                effectdata.Origin = _body;
                // Attack data is built for every target in range, but damage is applied only to
                // ones that are not dodging, not invincible and not dead.
                if (!targets[i].Dodge && !targets[i].Invincible && !targets[i].IsDeath)
                {
                    effectdata.SkillAttack(SkillConfig.Damage1,false, false, false);
                }
                

            }
        }
    }
}
