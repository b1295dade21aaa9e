/*
 * Directed ranged skill that chains the Ready, Charge and Cast animations. On the SkillAttack
 * frame event it drops a sword effect on the target, then damages soldiers in an elliptical area
 * 0.3 seconds later. The target's position is stored when the run starts, so the effect still
 * lands if the target is gone. Each soldier in range makes a pseudo-random roll: soldiers below
 * life level 5 that pass take Damage1, and all others take Damage2.
 */
using EVLARO.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    //大宝剑
    public class DaBaoJian : DirectedSkillComp
    {
        private Vector3 targetPos;
        /// <summary>
        /// One pseudo-random roller is kept across casts, so its state carries over between targets
        /// and runs.
        /// </summary>
        private PRDRandom KillPro = new PRDRandom();
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }
        public override void LogicRun()
        {
            // Stored so that CreateBullet still has a landing point if Target becomes null before
            // the effect spawns.
            targetPos = Target.transform.position;
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1079_01");
        }
        private void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = this.onFrameEvent;
            // Cast plays through Next, and Finish runs after it.
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
        }
        private void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                CreateBullet();
                // The life cycle finishes at the frame event, while the effect load and the hit go
                // on asynchronously.
                TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
            }
        }

        private async void CreateBullet()
        {
            var task = Addressables.InstantiateAsync("OrbitPart/BaoJianLuoDi.prefab", _body.transform.parent).Task;

            var go = await task;
            go.GetComponent<BulletDayNight>().Init();
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1079_02");
            if (Target == null)
            {
                go.transform.position = targetPos;
            }
            else
            {
                go.transform.position = Target.transform.position;
            }
            // Mirrors the effect around Y when it lands to the left of the caster.
            if (go.transform.position.x < _body.transform.position.x)
            {
                go.transform.localEulerAngles = new Vector3(0, 180, 0);
            }
            StartCoroutine(waitToHit(go));
        }

        private IEnumerator waitToHit(GameObject BaoJian)
        {
            // The hit comes 0.3 seconds after the effect appears, and the effect is removed 0.5
            // seconds after the hit.
            yield return new WaitForSeconds(0.3f);
            CastHit(BaoJian.transform.position);
            yield return new WaitForSeconds(0.5f);
            UnityEngine.Object.Destroy(BaoJian);
        }
        private void CastHit(Vector3 point)
        {
            Faction[] alertFactions = Data.Factions.ToArray();
            MovingType[] movingTypes = SkillConfig.MovingTypes.ToArray();
            var otherSolders = AttackCompute.OverlapEllipseSoldier(SkillConfig.DamageRange, point, alertFactions, movingTypes);
            foreach (var item in otherSolders)
            {
                BulletAttackData attackData = new BulletAttackData();
                attackData.Target = item;
                attackData.Skill = SkillNames.DaBaoJian;
                attackData.Origin = _body;
                // The roll is made for every soldier in range, including those skipped below, so
                // each one advances the random state.
                bool hit = KillPro.MathRandom(SkillConfig.Probability);
                if (item.Dodge == false && item.Invincible == false && item.IsDeath == false)
                {
                    // Example: LifeLevel 3 with a passed roll gives Damage1; LifeLevel 5, or a
                    // failed roll, gives Damage2.
                    if (item.Config.LifeLevel < 5 & hit == true)
                    {
                        attackData.SkillAttack(SkillConfig.Damage1);
                    }
                    else
                    {
                        attackData.SkillAttack(SkillConfig.Damage2);
                    }
                }

            }
        }
        private void Finish(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Finish, null);
        }
    }
}
