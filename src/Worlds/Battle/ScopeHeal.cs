/*
 * A healing aura that arms itself when damaged. BeAttacked arms the skill once, when HP falls to
 * Probability times max HP, and CanRun reports that flag. LogicRun clears it and starts the
 * animation chain. Cast spawns the effect, enables an area that gives BuffId[0] to entering
 * offensive soldiers and removes it when they leave, applies BuffId[0] and BuffId[1] to the body,
 * and loops the audio. After KeepTime it stops the audio, destroys the effect, disables the area
 * and plays the finish animation.
 */
using System.Collections.Generic;
using UnityEngine;
using EVLARO.Core;
using System.Collections;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    /// <summary>
    /// 圣洁光环
    /// </summary>
    public class ScopeHeal : DirectedSkillComp
    {
        /// <summary>
        /// The gate returned by CanRun. LogicRun clears it, so one arming yields one run.
        /// </summary>
        private bool isCan = false;
        /// <summary>
        /// Set once and never cleared here, so the skill can arm at most once per component.
        /// </summary>
        private bool Casted = false;
        GameObject Effect;
        private AudioSource audio;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // The AudioSource is added only the first time, although OnLevelChange can run
            // repeatedly.
            if (audio == null)
            {
                audio = gameObject.AddComponent<AudioSource>();
            }
        }

        private void PlayAudio()
        {
            string path = "ArtResources/Audio/SFX_ScopeHeal2.mp3";
            audio.loop = true;
            AddressablesHelper.SetAudioClipPath(audio, path);
            audio.volume = GameMap.GameRecordDatas.RecordDatas.SoundVolume;
            audio.Play();
        }

        public override void OnAlertComponentInit()
        {
            if (alertComponent == null)
            {
                return;
            }

            // The area reacts only to offensive soldiers and stays disabled until Cast.
            alertComponent.AlertFactions = new Faction[] { Faction.Offensive };
            alertComponent.OnEnter = OnEnter;
            alertComponent.OnExit = OnExit;
            alertComponent.gameObject.SetActive(false);
        }

        private void OnEnter(SoldierBase soldier)
        {
            soldier.buffManager.AddFromSoldier(soldier, SkillConfig.ID, SkillConfig.BuffId[0]);
        }

        private void OnExit(SoldierBase soldier)
        {
            soldier.buffManager.Remove(SkillConfig.BuffId[0]);
        }

        public override void LogicRun()
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
            isCan = false;
            AudioManagerSource.I.PlayAsync("SFX_Skill1071_01");
        }

        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        private void Cast(SoldierAnimState state)
        {
            addBuffEffect(_body.transform.parent, "ScopeHeal", _body.SpineController.GetBoneWorldPos("Effect"));
            alertComponent.gameObject.SetActive(true);
            _body.buffManager.AddFromSoldier(_body, SkillConfig.ID, SkillConfig.BuffId[0]);
            _body.buffManager.AddFromSoldier(_body, SkillConfig.ID, SkillConfig.BuffId[1]);
            // The aura's length is timed by WaitFinish from KeepTime, not by this animation.
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, null, false, true));
            PlayAudio();
            StartCoroutine(WaitFinish(state));
        }

        IEnumerator WaitFinish(SoldierAnimState state)
        {
            yield return new WaitForSeconds(SkillConfig.KeepTime);
            audio.Stop();
            // Effect is set only when the async load in addBuffEffect completes, so that load has
            // to finish within KeepTime.
            GameObject.Destroy(Effect.gameObject);
            Finish(state);
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            if (Casted)
            {
                return;
            }
            // Example: Probability 0.3 with MaxHP 2000 arms the skill once HP is at or below 600.
            if (_body.HP <= _body.MaxHP * SkillConfig.Probability)
            {
                isCan = true;
                Casted = true;
            }
        }

        /// <summary>
        /// Instantiates the prefab under the given parent and then moves it to the bone position
        /// captured at cast time.
        /// </summary>
        private async void addBuffEffect(Transform _transform, string prefab, Vector3 pos)
        {
            var handle = Addressables.InstantiateAsync("Battle/FX/Buff/" + prefab + ".prefab", _transform);
            Effect = await handle.Task;
            Effect.transform.position = pos;
        }

        public override bool CanRun()
        {
            return isCan;
        }

        public override void OnDeath()
        {
            audio.Stop();
        }

        private void Finish(SoldierAnimState obj)
        {
            alertComponent.gameObject.SetActive(false);
            // Only BuffId[0] is removed from the body here. BuffId[1] is left to the buff manager.
            _body.buffManager.Remove(SkillConfig.BuffId[0]);
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }
    }
}
