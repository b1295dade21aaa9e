/*
 * Gives the owner's attacks a chance to start a chain of lightning hops across nearby Offensive
 * soldiers. A successful roll in BeforeAttackOther picks the current target and starts the
 * RangeSoldier coroutine. That coroutine hops up to SkillConfig.ProNum times, and each hop
 * searches around the previous link for the nearest soldier not yet hit. For each hop it starts a
 * separate playLineAnim coroutine, which stretches a line prefab between the two points, deals
 * damage that drops with each hop, and destroys the line after playtime. Target, LastAttackPos and
 * the useOver hit list are shared by all three steps.
 */
using System;
using UnityEngine;
using Worlds.Battle.Bullet;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class HeroLightningChain : SkillComp
    {
        [Header("播放时长")]
        public float playtime = 0.25f;
        [Header("等待时间（寻找下一个目标）")]
        public float waittime = 0.2f;
        /// <summary>
        /// 提示线的预制体
        /// </summary>
        public GameObject LinePrefab;
        /// <summary>
        /// 已造成过伤害的敌人
        /// </summary>
        List<SoldierBase> useOver = new List<SoldierBase>();
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
        }

        /// <summary>
        /// Always reports that it cannot run, so the only start path in this class is the
        /// probability roll in BeforeAttackOther.
        /// </summary>
        public override bool CanRun()
        {
            return false;
        }
        public override void BeforeAttackOther(BulletAttackData attackData)
        {
            base.BeforeAttackOther(attackData);
            // The roll is a float in [0, 1]: a Probability of 0.3 starts a chain on roughly three
            // attacks in ten, and 0 never starts one.
            if (SkillConfig.Probability > UnityEngine.Random.Range(0f, 1f))
            {
                // The near-attack enemy takes priority, and the far-attack enemy is used only when
                // there is no near one; both can be null.
                SoldierBase atkTarget = _body.enemyComponent.NearAttackEnemy == null
                    ? _body.enemyComponent.FarAttackEnemy
                    : _body.enemyComponent.NearAttackEnemy;
                _attackData.Target = atkTarget;
                Target = atkTarget;
                CoroutineHelper.Start(RangeSoldier());
            }

        }
        IEnumerator RangeSoldier()
        {
            // useOver is cleared at the start of each chain so that a soldier is picked at most
            // once per chain; chains running at the same time share this one list.
            useOver.Clear();
            SoldierBase startSoldier = Target;
            SoldierBase endSoldier = null;
            for (int i = 0; i < SkillConfig.ProNum; i++)
            {
                // The first hop starts at Target. A null link, either no Target or a hop that
                // found no fresh candidate, falls back to the last recorded hit position.
                Vector3 startPos = (startSoldier == null)
                    ? LastAttackPos
                    : startSoldier.GetArrowStartPos();
                endSoldier = null;
                List<SoldierBase> soldiers = new List<SoldierBase>();
                // This is a horizontal capsule that is 2*DamageRange wide, with its height divided
                // by EllipseCollider2D.W_H; for example, DamageRange 100 and W_H 2 give a 200 by
                // 100 search area.
                Collider2D[] objects = 
                    Physics2D.OverlapCapsuleAll(
                        startPos, 
                        new Vector2(2 * SkillConfig.DamageRange,2 * SkillConfig.DamageRange/ EllipseCollider2D.W_H), 
                        CapsuleDirection2D.Horizontal, 0f);
                Faction[] factions =
                {
                    Faction.Offensive
                };
                MovingType[] movings = SkillConfig.MovingTypes.ToArray();
                foreach (Collider2D obj in objects)
                {
                    SoldierBase soldier = obj.GetComponent<SoldierBase>();
                    if (soldier != null 
                        && !soldier.IsDeath 
                        && Array.Exists(factions, delegate (Faction f) { return f == soldier.Faction; })
                        && Array.Exists(movings, delegate (MovingType f) { return f == soldier.MovingType; })
                        )
                    {
                        soldiers.Add(soldier);
                    }
                }
                // The chain ends only when the area holds no living soldier of the right faction
                // and moving type. If every candidate is already hit or invisible, the hop still
                // runs with a null endSoldier.
                if (soldiers.Count <= 0) break;
                // Distances are measured from this component's transform rather than from
                // startPos, and each is truncated to int, so 10.2 and 10.9 compare as equal.
                soldiers.Sort((l, r) => 
                            (int)((transform.position - l.transform.position).magnitude) -
                            (int)((transform.position - r.transform.position).magnitude));
                foreach (SoldierBase item in soldiers)
                {
                    if (!useOver.Contains(item) && !item.buffManager.HaveBuff(BuffType.Invisible))
                    {
                        LastAttackPos = item.GetAttackedPos();
                        endSoldier = item;
                        break;
                    }
                }
                // Each hop waits here, so a line appears waittime after its target was chosen.
                yield return new WaitForSeconds(waittime);
              
                BulletAttackData attackData = new BulletAttackData
                {
                    SkillComp = this,
                    Origin = startSoldier,
                    Target = endSoldier,
                    BallisticType = BallisticType.TargetPoint,
                    Power = Power
                };
                // The line coroutine is not awaited, so its animation overlaps the next hop's
                // search. The hop index i sets the damage falloff.
                CoroutineHelper.Start(playLineAnim(attackData, startPos, i));
                useOver.Add(endSoldier);
                startSoldier = endSoldier;
            }
           
        }

        IEnumerator playLineAnim(BulletAttackData attackData, Vector3 startPos,int mult = 0 )
        {
            // When the hop has no target, the line ends at the last recorded hit position.
            Vector3 endPos = LastAttackPos;
            if (attackData.Target != null) endPos = attackData.Target.GetAttackedPos();
            float endTime = _world.WorldTime + playtime;
            // The prefab's RectTransform is placed at the start point, its width is set to the
            // distance to endPos, and its right axis is pointed at endPos, so it spans the whole
            // link.
            var rect = Instantiate(LinePrefab, _world.Terrain.transform).transform.AsRT();
            rect.GetComponent<BulletDayNight>().Init();
            rect.position = startPos;
            var dis = Vector3.Distance(rect.position, endPos);
            var size = rect.sizeDelta;
            size.x = dis;
            rect.sizeDelta = size;
            rect.right = Vector3.Normalize(endPos - startPos);

            // Damage falls by 25% of Damage1 per hop: with Damage1 100, hops 0 to 3 deal 100, 75,
            // 50 and 25, and a fifth hop deals 0.
            attackData.SkillAttack(this.SkillConfig.Damage1 * (1 - mult * 0.25f), false, false, false);
            var fx = rect.gameObject.GetComponent<BulletFX>();
            fx.AttackData = attackData;
            fx.BoomFX();

            // The line stays for playtime measured in world time, then it is destroyed.
            while (_world.WorldTime < endTime)
                yield return null;
            GameObject.Destroy(rect.gameObject);
        }
    }
}
