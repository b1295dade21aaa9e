/*
 * Arrow fired from an archer tower. Before flight, it may be marked as a sandstorm miss. Its
 * FX-creation callback sprays blood only on a living target it hit. On impact, a normal attack may
 * add or stack a talent armor-reduction buff. A missed arrow skips the attack, and the Destory
 * override reports weather misses and predicted misses to the shooter's skill manager before the
 * base teardown runs.
 */
using EVLARO.Core;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
	/// <summary>
	/// 箭塔发射的箭
	/// </summary>
	public class ArcherAttack : BulletFX
    {
        /// <summary>
        /// Blood color read from the target's config at start; it is null when there is no target
        /// or config.
        /// </summary>
        string BloodColor;
        public override void LogicStart()
        {
            // Deciding the weather miss first means AttackTargetMissType is already final when
            // Attack, ShowBlood and Destory later check it.
            CalWeatherHit();
            base.LogicStart();
            BloodColor = AttackData.Target?.Config?.BloodColor;
            // ShowBlood is registered as the callback that receives each spawned FX.
            OnFXCreate = ShowBlood;
        }
        private void CalWeatherHit()
        {
            // Only storm weather can cause a miss; the SandStormHitLose global value is handed to
            // the shooter's CalWeatherHit, which decides the outcome.
            if (_world.Terrain.WeatherSystem.Contains(WeatherType.Storm))
            {
                var value = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.SandStormHitLose].Single;
                if (AttackData.Origin.CalWeatherHit(value))
                {
                    AttackData.AttackTargetMissType = AttackTargetMissType.Weather; 
                }
            }
        }

        private void ShowBlood(FX fx)
        {
            // Blood shows only when there was no miss, the shot hit, and the target exists and is
            // alive; each refusal is logged, and an FX without BulletBlood is logged as an error.
            if (AttackData.AttackTargetMissType != AttackTargetMissType.None)
            {
                Debug.Log("[Blood]!weatherHit");
                return;
            }
            if (!Hit)
            {
                Debug.Log("[Blood]!Hit");
                return;
            }
            if (AttackData.Target == null || AttackData.Target.IsDeath)
            {
                Debug.Log("[Blood]AttackData.Target == null || AttackData.Target.IsDeath");

                return;
            }
            BulletBlood bulletBlood = fx.GetComponent<BulletBlood>();
            if (bulletBlood == null)
            {
                Debug.LogError("[Blood]BulletBlood == null");

                return;
            }
            bulletBlood.Show(BloodColor, AttackData.Target);
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public override void Attack()
        {
            // A missed arrow deals no damage and adds no buff; it only tears itself down, and the
            // teardown reports the miss.
            if (AttackData.AttackTargetMissType != AttackTargetMissType.None)
            {
                StartCoroutine(Destory(true));
            }
            else
            {
                base.Attack();
                SoldierBase Origin = AttackData.Origin;
                // The armor-reduction talent applies only when the shooter belongs to an archer
                // tower and the talent buff id is nonzero.
                if (Origin != null && Origin.TowerBase != null && Origin.TowerBase.TowerType == TowerType.Archer)
                {
                    SoldierBase target = AttackData.Target;
                    if (target != null && _world.BattleTalentConfig.ArcherTowerSubArmorBuff != 0)
                    {
                        var buffId = _world.BattleTalentConfig.ArcherTowerSubArmorBuff;
                        BuffBase buff = target.buffManager.GetBuffBase(buffId);
                        if (buff == null)
                        {
                            buff = target.buffManager.AddFromTalent(buffId);
                            // On first application, Value2 is decremented once right after the
                            // buff is added.
                            if (buff != null && buff.BuffId != null)
                            {
                                buff.BuffId.Value2--;
                            }
                        }
                        else
                        {
                            // A re-hit treats Value1 as a per-stack unit times a count of 50 -
                            // Value2 and adds one stack; for example, Value1 10 with Value2 48
                            // gives count 2 and unit 5, so Value1 becomes 15 and Value2 becomes
                            // 47. Once Value2 reaches 0, the values stop changing.
                            if (buff.BuffId.Value2 > 0)
                            {
                                var time = 50 - buff.BuffId.Value2;
                                var value = buff.BuffId.Value1 / time;
                                time += 1;
                                buff.BuffId.Value1 = value * time;
                                buff.BuffId.Value2--;
                            }
                            buff = target.buffManager.AddFromTalent(buffId);
                        }
                    }
                }
            }
        }

        public override IEnumerator Destory(bool fadeIn)
        {
            // Any non-None miss type is reported as a weather miss, and an arrow that did not hit
            // is reported as a predicted miss; the base teardown then runs as a nested coroutine.
            if (AttackData.AttackTargetMissType != AttackTargetMissType.None)
            {
                AttackData.Origin.skillManager.AttackOtherMiss(AttackData, AttackTargetMissType.Weather);
            }
            else if (!Hit)
            {
                AttackData.Origin.skillManager.AttackOtherMiss(AttackData, AttackTargetMissType.PreditMiss);
            }
            yield return base.Destory(fadeIn);
        }
    }
}
