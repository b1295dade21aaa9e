/*
 * Plays a horn sequence on the body's tower and adds a buff ring. LogicRun starts a coroutine
 * through CoroutineHelper and stops the skill at once, so the skill ends while the sequence
 * continues. The coroutine plays tower animation "1", queues "Normal" to loop after it, and waits
 * 1.2 s. It then plays a sound and creates a TowerBuffRing at the tower's position, using level 1
 * of this skill's config.
 */
using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class HaoJiao : DirectedSkillComp
    {
        public GameObject Prefab;
        public GameObject BuffArea;
        public float AnimTime;
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnNoEnemy = true;
        }
        
        public override void OnLevelChange()
        {
            base.OnLevelChange();
        }

        public override void LogicRun()
        {            
            // Started through CoroutineHelper rather than this component's StartCoroutine, and
            // StopSkill follows without waiting for the sequence.
            CoroutineHelper.Start(callSkill());
            StopSkill(false);
        }
        private System.Collections.IEnumerator callSkill()
        {
            Debug.Log("[FG] 吹号角");
            // The tower is captured before the wait and used afterwards for the ring's position
            // and index.
            var towerbase = _body.TowerBase;
            // Track 0 plays "1" once, and the queued "Normal" loop takes over when it ends.
            _body.TowerBase.MainSpine.AnimationState.SetAnimation(0, "1", false);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "Normal", true, 0);
            yield return new WaitForSeconds(1.2f);
            AudioManagerSource.I.PlayAsync("SFX_Skill2103_01");
            // The ring always uses the level 1 skill config, whatever this skill's current Level
            // is.
            new TowerBuffRing(towerbase.transform.position, GlobalConfig.GetSkillConfig(SkillConfig.ID, 1), _world, towerbase.TowerIndex);
        }
    }
}
