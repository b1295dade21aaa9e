/*
 * Player-cast lightning skill that strikes a volley of points around the chosen spot, can leave a
 * burning area under each strike, and fires falling bullets onto nearby road points when a talent
 * vector is set. PlayerSkillCast builds damage, range and counts from the skill config plus
 * BattleTalentConfig. It then starts one onCallMeteorite coroutine per strike, each with its own
 * delay. Each strike waits for a Spine event from its lightning animation before hitting soldiers
 * inside an ellipse. A SoldierBuilder_Start message, subscribed in ResetConfig and removed in
 * OnDestroy, moves LastRunAt back in proportion to the wave countdown.
 */
using EVLARO.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class LeiPiJiNeng : DirectedSkillComp
    {
        /// <summary>
        /// Set by any event from a lightning animation and cleared when a strike starts; strikes
        /// wait on it before dealing damage.
        /// </summary>
        private bool IsHurtEvent;
        private static int zhuoshao = 0;

        public GameObject GaQiuSha_Bullet_Prefab;
        public GameObject GaQiuSha_Explode_Prefab;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            // The talent cooldown value is added to the configured cooldown.
            Data.Cd += world.BattleTalentConfig.Skill_LightningCD;
            // Places the last run far before the world's start time.
            LastRunAt = -10000f;
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, 10);
        }

        private void OnDestroy()
        {
            // Removes the handler added in ResetConfig.
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        /// <summary>
        /// Example: a Downcount of 10 and a weight of 0.5 move LastRunAt 5 earlier.
        /// </summary>
        private void onSoldierBuilder_Start(object obj)
        {
            //大波
            LastRunAt -= _world.Part<SoldierBuilderManager>().Downcount * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Meteorite_CD_Weight].Single;
        }

        public override void PlayerSkillCast(Vector3 point)
        {
            base.PlayerSkillCast(point);
            //天赋 雷劈技能点 加特林
            Vector3 gaqiusha = _world.BattleTalentConfig.Gaqiusha;
            // A zero vector leaves the talent off; otherwise shootGaQiuSha reads x as the bullet
            // count, y as the damage and z as the damage range.
            if (gaqiusha != default(Vector3))
            {
                shootGaQiuSha(_world.BattleTalentConfig.Gaqiusha, point);
            }
            // Damage, range and interval come from the level 1 config of this skill, whatever the
            // running level.
            SkillConfig skillConfig = GlobalConfig.GetSkillConfig(SkillNames.LeiPiJiNeng, 1);
            Vector2 power = new Vector2(skillConfig.Damage1, skillConfig.Damage2) + _world.BattleTalentConfig.Skill_LightningPower;
            Vector2 power2 = _world.BattleTalentConfig.Skill_LightningCombustionPower;
            //雷电技能加强
            int casterTowerCount = 0;
            foreach (var item in _world.Terrain.TowerBases)
            {
                if (item.TowerType == TowerType.Caster)
                    casterTowerCount++;
            }
            // Example: a CasterTowerCountShanDianPower of 0.1 with 3 caster towers gives 1.3,
            // scaling both strike and burn damage by 30%.
            var mulValues = 1 + _world.BattleTalentConfig.CasterTowerCountShanDianPower * casterTowerCount;
            power *= mulValues;
            power2 *= mulValues;
            float combustion = _world.BattleTalentConfig.Skill_LightningCombustion;
            float damageRange = skillConfig.DamageRange + _world.BattleTalentConfig.Skill_LightningRange;
            float delay = 0.25f;
            // One base wave plus talent waves: the first wave holds boomCount strikes, and each
            // later wave holds one strike.
            int boomAttackTimes = 1 + _world.BattleTalentConfig.Skill_LightningAttackCount;
            float call_interval = skillConfig.CallInterval[0];
            float distance = 1000;
            // Example: 2 talent strikes give 5 strikes in the first wave, delayed 0, 0.25, 0.5,
            // 0.75 and 1 seconds.
            int boomCount = 3 + _world.BattleTalentConfig.Skill_LightningCount;
            for (int i = 0; i < boomAttackTimes; i++)
            {
                if (i == 0)
                {
                    for (int j = 0; j < boomCount; j++)
                    {
                        Vector3 boomPoint1 = point;
                        Vector3 boomPoint = point;
                        // The first strike lands on the cast point; each other strike resamples
                        // within call_interval until it is at least 30 units away.
                        if (j != 0)
                        {
                            do
                            {
                                boomPoint = AttackCompute.RandomTerrainPoint(boomPoint1, call_interval, skillConfig.ThrSkillTag);
                            } while ((boomPoint - boomPoint1).magnitude < 30);
                        }

                        boomPoint1 = boomPoint;
                        bool water = isWater(boomPoint);
                        CoroutineHelper.Start(onCallMeteorite(boomPoint, power, power2, damageRange, combustion, distance, delay * j, water));
                    }
                }
                else
                {
                    //补波
                    var haveRoad = false;
                    var boom1 = Vector3.zero;
                    // Samples terrain points within 4000 of the origin until one lies on a road,
                    // or until a point is at least twice call_interval from the cast point.
                    do
                    {
                        boom1 = AttackCompute.RandomTerrainPoint(Vector3.zero, 4000, skillConfig.ThrSkillTag);
                        haveRoad = Array.Exists(Physics2D.RaycastAll(boom1, Vector2.zero), (RaycastHit2D h) =>
                        {
                            return h.collider.GetComponent<ITerrainType>()?.GetTerrainType() == TerrainType.道路;
                        });
                        if (haveRoad)
                        {
                            break;
                        }
                    } while ((boom1 - point).magnitude < call_interval * 2);
                    Vector3 boomPoint = boom1;
                    bool water = isWater(boom1);
                    // Wave i starts i times 0.25 seconds after the cast.
                    CoroutineHelper.Start(onCallMeteorite(boomPoint, power, power2, damageRange, combustion, distance, i * delay, water));
                }
            }
        }

        private static bool isWater(Vector3 p)
        {
            // With a zero direction, RaycastAll returns the colliders at the point itself.
            return Array.Exists(Physics2D.RaycastAll(p, Vector2.zero),
            (RaycastHit2D h) =>
            {
                return h.collider.GetComponent<ITerrainType>()?.GetTerrainType() == TerrainType.水中道路;
            });
        }

        private IEnumerator onCallMeteorite(Vector3 point, Vector2 power, Vector2 power2, float boomRadius, float combustion, float speed, float delay, bool water)
        {
            yield return new WaitForSeconds(delay);

            Faction[] alearFaction = _body.Config.AlertFactions;
            MovingType[] movingState = SkillConfig.MovingTypes.ToArray();

            var loader = Addressables.InstantiateAsync("Worlds/Battle/PlayerSkillPart/Lightning", _world.Terrain.transform);
            // Waits for the Addressables load before positioning.
            yield return loader;
            Transform go_T = loader.Result.transform;
            go_T.position = new Vector3(point.x, point.y, 0);
            //触发流星
            go_T.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Event += IsHurt_Event;
            // The handler is subscribed before the animation starts, so its first event is caught;
            // the flag is cleared for this strike.
            IsHurtEvent = false;
            go_T.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "ThunderSky_01", true);
            // The animation loops, and the length of one cycle sets how long the effect stays
            // after the hit.
            float waitDuration = go_T.GetComponent<Spine.Unity.SkeletonGraphic>().skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation("ThunderSky_01").Duration;
            //上面冒火的
            if (combustion > 0)
                CoroutineHelper.Start(combustionCreate(point, power2, combustion, boomRadius, alearFaction, water, movingState));
            //水下道路
            if (water)
            {
                // Loaded synchronously, so the water effect appears at once.
                var LightningTuiJin = Addressables.InstantiateAsync("OrbitPart/Skill_Thunder_Sky_2.prefab", _world.Terrain.transform).WaitForCompletion();
                LightningTuiJin.transform.position = point;
                LightningTuiJin.GetComponent<BulletDayNight>().Init();
            }

            //触发伤害
            yield return new WaitUntil(GetHurtEvent);
            // The capsule stands in for an ellipse: a radius of 100 spans 200 wide and 200 divided
            // by EllipseCollider2D.W_H high.
            Collider2D[] allHit = Physics2D.OverlapCapsuleAll(point, new Vector2(2 * boomRadius, 2 * boomRadius / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            List<SoldierBase> targets = new List<SoldierBase>();
            foreach (Collider2D hit in allHit)
            {
                SoldierBase soldier = hit.GetComponent<SoldierBase>();
                // A soldier with several colliders is added only once.
                if (soldier != null && !soldier.IsDeath &&
                    Array.Exists(alearFaction, f => f == soldier.Faction) &&
                    Array.Exists(movingState, a => a == soldier.MovingType) &&
                    !targets.Contains(soldier))
                {
                    targets.Add(soldier);
                }
            }
            // The falling bullets use the same call, with -1 and Faction.Defender.
            AttackCompute.MeteoriteAttack(-1, SkillNames.LeiPiJiNeng, power, Faction.Defender, targets);
            yield return new WaitForSeconds(waitDuration);
            UnityEngine.Object.Destroy(go_T.gameObject);
        }
        private void IsHurt_Event(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            IsHurtEvent = true;
        }
        /// <summary>
        /// WaitUntil in onCallMeteorite polls this each frame.
        /// </summary>
        public bool GetHurtEvent()
        {
            return IsHurtEvent == true;
        }
        private IEnumerator combustionCreate(Vector3 point, Vector2 power, float combustion, float boomRadius, Faction[] alearFaction, bool water, MovingType[] movingState)
        {
            //这里处理的时候，需要将图集放到道路中生成
            zhuoshao++;
            // The water variant is used when the strike point lies on water road.
            var loader = Addressables.InstantiateAsync(water ? "Battle/FX/Bullet/combustion_Water.prefab" : "Battle/FX/Bullet/combustion.prefab", _world.Terrain.transform);
            yield return loader;
            RectTransform combustionRT = loader.Result.transform.AsRT();
            combustionRT.position = point;
            float startTime = _world.WorldTime;
            float deltaTime = 0.5f;
            // Burns for combustion seconds of world time, rescanning the area on every 0.5 second
            // tick; damage is skipped while GamePause is set, but the ticks continue.
            while (_world.WorldTime - startTime < combustion)
            {
                if (!_world.GamePause)
                {
                    //每次计算的时候需要重新判断是否有人在范围里面
                    Collider2D[] allHit = Physics2D.OverlapCapsuleAll(point, new Vector2(2 * boomRadius, 2 * boomRadius / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
                    List<SoldierBase> targets = new List<SoldierBase>();
                    foreach (Collider2D hit in allHit)
                    {
                        SoldierBase soldier = hit.GetComponent<SoldierBase>();
                        if (soldier != null && !soldier.IsDeath &&
                            Array.Exists(alearFaction, f => f == soldier.Faction) &&
                            Array.Exists(movingState, a => a == soldier.MovingType) &&
                            !targets.Contains(soldier))
                        {
                            targets.Add(soldier);
                        }
                    }
                    // Each tick passes 0.5 as the tick length.
                    AttackCompute.Combustion(-1, SkillNames.LeiPiJiNeng, power, targets, deltaTime);
                }
                yield return new WaitForSeconds(deltaTime);
            }
            UnityEngine.Object.Destroy(combustionRT.gameObject);
        }

        private void shootGaQiuSha(Vector3 config, Vector3 point)
        {
            float num = config.x;
            float att1 = config.y;
            float att2 = config.z;
            float delay = 0.25f;
            // num is a float, so a count of 2.5 fires three bullets.
            for (int i = 0; i < num; i++)
            {
                bool haveRoad = false;
                Vector3 boom1 = Vector3.zero;
                do
                {
                    // Resamples within SkillConfig.Crit of the cast point until the point hits a
                    // road collider.
                    boom1 = AttackCompute.RandomTerrainPoint(point, SkillConfig.Crit, SkillConfig.ThrSkillTag);
                    haveRoad = Array.Exists(Physics2D.RaycastAll(boom1, Vector2.zero), (RaycastHit2D h) =>
                    {
                        return h.collider.GetComponent<ITerrainType>()?.GetTerrainType() == TerrainType.道路;
                    });
                } while (haveRoad == false);

                bool water = isWater(boom1);

                // Bullets start 0.25 seconds apart.
                CoroutineHelper.Start(gaQiuSha_Bullet(boom1, att1, att2, water, delay * i));
            }

        }

        private IEnumerator gaQiuSha_Bullet(Vector3 point, float damage, float damageRange, bool isWater, float delay)
        {
            yield return new WaitForSeconds(delay);
            var bullet = GameObjectHelper.Copy(GaQiuSha_Bullet_Prefab, _world.Terrain.transform);
            bullet.GetComponent<BulletDayNight>().Init();
            Vector3 startPoint = point + Vector3.up * 1500;
            bullet.transform.position = startPoint;
            // Example: a FlySpeed of 3000 gives a 0.5 second fall from 1500 units above the point.
            float time = 1500 / SkillConfig.FlySpeed;
            float t = 0;
            while (t < time)
            {
                bullet.transform.position = Vector3.Lerp(startPoint, point, (t / time));
                // Advances by frame time rather than world time.
                t = t + UnityEngine.Time.deltaTime;
                yield return null;
            }
            // Snaps to the exact point, since the last Lerp step stops short of it.
            bullet.transform.position = point;
            yield return null;
            // Damage follows the bullet's removal, one frame after landing.
            UnityEngine.Object.Destroy(bullet);

            Faction[] alearFaction = _body.Config.AlertFactions;
            MovingType[] movingState = SkillConfig.MovingTypes.ToArray();
            //伤害
            Collider2D[] allHit = Physics2D.OverlapCapsuleAll(point, new Vector2(2 * damageRange, 2 * damageRange / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            List<SoldierBase> targets = new List<SoldierBase>();
            foreach (Collider2D hit in allHit)
            {
                SoldierBase soldier = hit.GetComponent<SoldierBase>();
                if (soldier != null && !soldier.IsDeath &&
                    Array.Exists(alearFaction, f => f == soldier.Faction) &&
                    Array.Exists(movingState, a => a == soldier.MovingType) &&
                    !targets.Contains(soldier))
                {
                    targets.Add(soldier);
                }
            }

            // Both damage components equal the y value of the talent vector.
            AttackCompute.MeteoriteAttack(-1, SkillNames.LeiPiJiNeng, Vector2.one * damage, Faction.Defender, targets);
            //撞击点
            var t1 = GameObjectHelper.Copy(GaQiuSha_Explode_Prefab, _world.Terrain.transform);
            t1.GetComponent<BulletDayNight>().Init();
            t1.transform.position = point;
            // The explosion effect is removed after 0.6 seconds.
            yield return new WaitForSeconds(0.6f);
            UnityEngine.Object.Destroy(t1);
        }
    }
}
