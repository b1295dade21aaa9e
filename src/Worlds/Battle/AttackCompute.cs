/*
 * Static helpers for area damage and target search. The damage helpers build a BulletAttackData
 * per target and route it through SkillAttack, so dodge, invincibility, crit and vulnerability
 * rules live there. The overlap helpers query Physics2D and keep only living SoldierBase objects
 * that match the given factions and moving types. RandomTerrainPoint samples random points until
 * one lies on a wanted terrain type.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System.Collections.Generic;
using System;

namespace Worlds.Battle
{
    /// <summary>
    /// 攻击计算相关辅助类
    /// </summary>
    public static class AttackCompute
    {
        #region 陨石雨技能辅助
        /// <summary>
        /// 熔岩计算伤害
        /// </summary>
        /// <param name="power">伤害范围</param>
        public static void MeteoriteAttack(int soldierIndex, SkillNames skillName, Vector2 power, Faction faction, List<SoldierBase> targets)
        {
            // One roll is shared by every target, taken from the upper half of the range: power
            // (10, 20) gives a value between 15 and 20. NightDamageReduction is turned off only
            // for this attack.
            float damage = UnityEngine.Random.Range((power.x + power.y) / 2, power.y);
            foreach (var target in targets)
            {
                //计算每一个目标受到的伤害
                BulletAttackData attackData = new BulletAttackData()
                {
                    Target = target,
                    Skill = skillName,
                    NightDamageReduction = false
                };
                attackData.SkillAttack(damage);
            }
        }

        /// <summary>
        /// 熔岩残留体扣血
        /// </summary>
        public static void Combustion(int soldierIndex, SkillNames skillName, Vector2 power, List<SoldierBase> targets, float t)
        {
            // Unlike MeteoriteAttack, NightDamageReduction keeps its default. The rolled damage is
            // scaled by t, so power (10, 20) with a roll of 16 and t = 0.5 deals 8 to each target.
            float damage = UnityEngine.Random.Range((power.x + power.y) / 2, power.y);
            foreach (var target in targets)
            {
                BulletAttackData attackData = new BulletAttackData()
                {
                    Target = target,
                    Skill = skillName
                };
                attackData.SkillAttack(damage * t);
            }
        }
        #endregion

        #region BUFF造成的伤害辅助
        /// <summary>
        /// BUFF造成的伤害
        /// </summary>
        public static void BuffAttack(SoldierBase origin, BuffId buffId, SoldierBase target, float hurt, bool crit = false)
        {
            BulletAttackData attackData = new BulletAttackData()
            {
                Origin = origin,
                Target = target,
                BuffId = buffId
            };
            // Arguments: dodge is ignored, crit is doubled only when crit is passed, and a missing
            // or dead origin blocks the damage. Crit itself is copied from origin by the Origin
            // setter.
            attackData.SkillAttack(hurt, true, crit, true);

            // Skill_2096_2	达瓦妖子双段伤害逻辑
            if (buffId.ID == 181 || buffId.ID == 182 || buffId.ID == 183)
            {
                AudioManagerSource.I.PlayAsync("SFX_Skill2096_02");
            }
        }

        #endregion

        /// <summary>
        /// 以椭圆约束30度检测范围，const OverlapCapsuleAll  当identifier 是 SortingLayer 和 SortingOrder 时, 此API的识别方式会出现错误, 大概率导致foreignRangeDetection 为null 
        /// </summary>
        public static List<SoldierBase> OverlapEllipseSoldier(float radius, Vector3 originPoint, Faction[] alertFactions, MovingType[] alertMovingState)
        {
            List<SoldierBase> soldiers = new List<SoldierBase>();
            // The capsule is 2·radius wide and 2·radius / W_H tall, lying horizontally with no
            // rotation. Radius 10 gives a box of 20 by 20 / W_H.
            var foreignRangeDetection = Physics2D.OverlapCapsuleAll(originPoint, new Vector2(2 * radius, 2 * radius / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            foreach (var item in foreignRangeDetection)
            {
                SoldierBase soldier = item.GetComponent<SoldierBase>();
                // Array.Exists throws on a null array, so both filter arrays must be non-null.
                // Dead soldiers are skipped.
                if (soldier != null && !soldier.IsDeath && Array.Exists(alertFactions, f => f == soldier.Faction) && Array.Exists(alertMovingState, a => a == soldier.MovingType))
                {
                    soldiers.Add(soldier);
                }
            }
            return soldiers;
        }

        /// <summary>
        /// 矩形检测
        /// </summary>
        public static List<SoldierBase> OverlapBoxSoldier(Vector3 originPoint, Vector3 endPoint, float width, Faction[] alertFactions, MovingType[] alertMovingState)
        {
            List<SoldierBase> soldiers = new List<SoldierBase>();
            // The box is centred between the two points, is width across and as long as their
            // distance, and is turned by the negated Angle_Y of the direction so its length runs
            // from originPoint to endPoint.
            Vector3 center = Vector3.Lerp(originPoint, endPoint, 0.5f);
            Vector2 rangeSize = new Vector2(width, Vector3.Distance(originPoint, endPoint));
            var foreignRangeDetection = Physics2D.OverlapBoxAll(center, rangeSize, -(endPoint - originPoint).Angle_Y());
            foreach (var item in foreignRangeDetection)
            {
                SoldierBase soldier = item.GetComponent<SoldierBase>();
                if (soldier != null && !soldier.IsDeath && Array.Exists(alertFactions, f => f == soldier.Faction) && Array.Exists(alertMovingState, a => a == soldier.MovingType))
                {
                    soldiers.Add(soldier);
                }
            }
            return soldiers;
        }

        /// <summary>
        /// 多次射线，检测随机范围内，是否有符合条件的地表图形, 如果没有返回原值
        /// </summary>
        public static Vector3 RandomTerrainPoint(Vector3 center, float radius, TerrainType[] terrainTypes)
        {
            Vector3 randomPoint = Vector3.zero;
            bool find = false;
            // At most 20 samples are tried. If none lands on a collider whose ITerrainType is in
            // terrainTypes, the last random point is returned, not center.
            int count = 20;//防止死循环
            do
            {
                randomPoint = VectorHelper.RandomInCircle(center, radius);
                // RaycastAll with a zero direction gathers the colliders at the sampled point
                // itself.
                find = Array.Exists(Physics2D.RaycastAll(randomPoint, Vector2.zero), h => h.collider.GetComponent<ITerrainType>() != null && !(Array.IndexOf(terrainTypes, h.collider.GetComponent<ITerrainType>().GetTerrainType()) == -1));
                count--;
            } while (count > 0 && !find);
            return randomPoint;
        }
    }
}
