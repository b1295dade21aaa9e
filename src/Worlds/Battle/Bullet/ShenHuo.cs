/*
 * Fire skill effect that, on attack, places one buff-granting capsule area centered on the
 * projectile and scatters ten visual effects at random road points inside it. The area is set up
 * with the skill's buff ids, the defender and other factions, the walk moving type, and the caster
 * and skill as the source. Coroutines remove the area and every effect after the skill's KeepTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class ShenHuo : BulletFX
    {
        public GameObject BuffAddArea;
        
        public GameObject[] BuffFXs;

        public override void Attack()
        {
            base.Attack();
            
            // 获取数据
            float DamageRange = AttackData.SkillConfig.DamageRange;
            // A zero range would give a zero-sized area, so it is rejected with an exception.
            if (DamageRange == 0)
            {
                throw new Exception("神火燃烧范围不能为零");
            }
            List<int> BuffIds = AttackData.SkillConfig.BuffId;
            
            // 生成buff赋值器
            Vector3 startPos = transform.position;

            float keepTime = AttackData.SkillConfig.KeepTime;
            CapsuleCollider2D buffAddArea = GameObjectHelper.Copy(BuffAddArea, _world.Terrain.transform).GetComponent<CapsuleCollider2D>();
            var buffAddAreaItem = buffAddArea.GetComponent<BuffAddArea>();
            buffAddAreaItem.BuffIds = BuffIds.ToArray();
            buffAddAreaItem.Factions = new[] { Faction.Defender, Faction.Other };
            buffAddAreaItem.FromSoldier = AttackData.Origin;
            buffAddAreaItem.FromSoldierSkill = AttackData.Skill;
            buffAddAreaItem.NoLife = false;
            buffAddAreaItem.MovingType = new[] { MovingType.Walk };
            
            buffAddAreaItem.transform.position = startPos;
            // Width is the full diameter and height is that divided by the ellipse width-to-height
            // ratio; e.g. range 3 gives width 6 and height 6 / W_H.
            Vector2 buffAddAreaSize = new Vector2(DamageRange * 2, DamageRange * 2 / EllipseCollider2D.W_H);
            buffAddArea.size = buffAddAreaSize;
            // Ten effects are placed, cycling through BuffFXs by index modulo its length, so with
            // 3 prefabs the order is 0,1,2,0,1,...; an empty BuffFXs array makes the modulo throw.
            for (int i = 0; i < 10; i++)
            {
                Vector3 randPos;
                bool isRoad = false;
                // A point is drawn in a circle whose radius is the full width and kept only if it
                // lies inside the ellipse; it is accepted when a zero-length raycast there hits a
                // collider reporting road terrain, and drawing repeats until that happens.
                do
                {
                    randPos =  VectorHelper.RandomInCircle(startPos, buffAddAreaSize.x);
                    if (VectorHelper.PointInEllipse(randPos, startPos, buffAddAreaSize.x, buffAddAreaSize.y))
                    {
                        RaycastHit2D[] hits = Physics2D.RaycastAll(randPos, Vector2.zero);
                        isRoad = Array.Exists(hits, (h) => h.collider.GetComponent<ITerrainType>()?.GetTerrainType() == TerrainType.道路);
                    }
                } while (isRoad == false);
                
                var fx = GameObjectHelper.Copy(BuffFXs[i % BuffFXs.Length], _world.Terrain.transform);
                fx.transform.position = randPos;
                var fxBullet = fx.GetComponent<BulletDayNight>();
                fxBullet.Init();
                
                CoroutineHelper.Start(delayDestroy(fx, keepTime));
                CoroutineHelper.Start(delayDestroy(buffAddAreaItem.gameObject, keepTime));
            }
        }

        /// <summary>
        /// Waits the given seconds, measured by WaitForSeconds in scaled time, then destroys the
        /// object.
        /// </summary>
        IEnumerator delayDestroy(GameObject gObj, float delay)
        {
            yield return new WaitForSeconds(delay);
            Destroy(gObj);
        }
    }
}
