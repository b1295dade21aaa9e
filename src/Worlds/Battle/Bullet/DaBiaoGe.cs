/*
 * Delayed splash strike. Attack removes the shadow, keeps the object active, starts its Destory
 * coroutine and plays a sound. After 500 ms, it collects each living soldier of an alert faction
 * and moving type inside an elliptical area. Alert moving types come from the skill config with
 * Invisible added. Each target gets its own parabola attack data, an optional far-range power
 * modifier and a skill hit whose amount depends on its life level and a probability roll.
 */
using EVLARO.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Worlds.Battle.Bullet
{
    public class DaBiaoGe : BulletFX
    {
        /// <summary>
        /// The shadow object is destroyed when the strike lands.
        /// </summary>
        public GameObject Shadow;
        Faction[] AlertFactions;

        List<MovingType> AlertMovingState = new List<MovingType>();
        public override void LogicStart()
        {
            base.LogicStart();
            AlertFactions = AttackData.Origin.Config.AlertFactions;
            AlertMovingState = AttackData.SkillConfig.MovingTypes.ToList();
            AlertMovingState.Add(MovingType.Invisible);
        }
        /// <summary>
        /// 移动结束之前
        /// </summary>
        public override void BeforeMoveEnd()
        {
            Hit = true;
        }
        /// <summary>
        /// The attack is always allowed, with no target check.
        /// </summary>
        public override bool AllowAttack()
        {
            return true;
        }
        /// <summary>
        /// 攻击
        /// </summary>
        public async override void Attack()
        {
            // The landing point is captured before the delay, so the later scan uses where the
            // bullet landed.
            Vector3 bulltePos = gameObject.transform.position;
            Object.Destroy(Shadow);
            gameObject.SetActive(true);
            StartCoroutine(Destory(false));
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill2102_01");
            // Task.Delay waits in real time, so it ignores Unity's time scale and the world's
            // pause; because Attack is async void, its caller returns before the damage step runs.
            await System.Threading.Tasks.Task.Delay(500);

            var SkillConfig = AttackData.SkillConfig;
            float _boomRadius = SkillConfig.DamageRange;
            var collider = Physics2D.OverlapCapsuleAll(bulltePos, new Vector2(2 * _boomRadius, 2 * _boomRadius / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            var atkper = _world.BattleTalentConfig.Skill_ArtilleryAttackAttenuation;
            // This is one roll per strike: damageAdd is 1 with chance atkper and Damage2
            // otherwise.
            float damageAdd = UnityEngine.Random.Range(0, 1f) < atkper ? 1 : SkillConfig.Damage2;
            List<SoldierBase> soldierBases = new List<SoldierBase>();
            foreach (var collider2D in collider)
            {
                var soldier = collider2D.GetComponent<SoldierBase>();
                if (soldier != null
                    && !soldier.IsDeath 
                    && System.Array.Exists(AlertFactions, f => f == soldier.Faction)
                    && AlertMovingState.Contains(soldier.MovingType))
                {
                    if (!soldierBases.Contains(soldier))
                    {
                        soldierBases.Add(soldier);
                    }
                }
            }
            foreach (var soldier in soldierBases)
            {
                var attackData = this.AttackData.SkillComp?.CreateBulletAttackData(BallisticType.Parabola);
                if (attackData != null)
                {
                    attackData.Target = soldier;
                    // Damage1 doubles as a distance ratio; with radius 100 and Damage1 0.4,
                    // targets beyond 40 units get the modifier.
                    if ((bulltePos - soldier.transform.position).magnitude > _boomRadius * SkillConfig.Damage1)
                    {
                        attackData.PowerAddPercent = damageAdd;
                    }

                    // The probability is rolled separately for each target.
                    bool probability = UnityEngine.Random.Range(0, 1f) < SkillConfig.Probability;
                    if(!attackData.Dodge && !attackData.Invincible && !soldier.IsDeath)
                    {
                        // Soldiers below life level 5 take Damage1 when the roll succeeds;
                        // everyone else, or anyone with a failed roll, takes Damage2.
                        if(soldier.Config.LifeLevel < 5 && probability)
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
        }
    }
}
