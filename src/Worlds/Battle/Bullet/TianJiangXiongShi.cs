/*
 * Area-damage projectile that, for KeepTime of world time, repeatedly scans a horizontal capsule
 * around the start position and hits each living soldier matching the skill component's factions
 * and moving types. The first scan deals Damage1 plus caster max HP times Probability; later scans
 * deal only the max-HP part, and each hit also adds the first buff id with the caster as source.
 * Hit soldiers are collected so that, when the duration ends, every skill buff is removed from
 * those still alive before the projectile destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class TianJiangXiongShi : BulletFX
    {
        private Faction[] AlertFactions;
        private MovingType[] AlertMovingState = new MovingType[0]; //！！！警报状态 默认为空代表不进行警报         
        public override void LogicStart()
        {
            // The filters are filled before the coroutine starts scanning with them.
            AlertFactions = AttackData.SkillComp.Data.Factions.ToArray();
            AlertMovingState = AttackData.SkillComp.Data.MovingTypes.ToArray();
            base.LogicStart();
            StartCoroutine(CallSkill());
        }

        IEnumerator CallSkill()
        {
            bool isFirst = true;
            Vector3 bulltePos = AttackData.StartPos;
            SkillConfig SkillConfig = AttackData.SkillConfig;
            float _boomRadius = SkillConfig.DamageRange;

            float startTime = _world.WorldTime;
            float delay = AttackData.SkillConfig.KeepTime;
            List<SoldierBase> soldierList = new List<SoldierBase>();
            // Duration is measured in world time, not by WaitForSeconds.
            while (_world.WorldTime - startTime < delay)
            {
                // While paused no scan runs; the loop only waits a frame and checks again.
                if (!_world.GamePause)
                {
                    // The capsule is 2×radius wide and 2×radius/W_H high, e.g. radius 4 gives 8 by
                    // 8/W_H.
                    Collider2D[] collider2Ds = Physics2D.OverlapCapsuleAll(bulltePos, new Vector2(2f * _boomRadius, 2f * _boomRadius / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0f);

                    foreach (var col in collider2Ds)
                    {
                        var soldier = col.GetComponent<SoldierBase>();
                        if (soldier != null && soldier.IsDeath == false && Array.Exists(AlertFactions, (f) => f == soldier.Faction) && Array.Exists(AlertMovingState, (a) => a == soldier.MovingType))
                        {
                            // A soldier is added once per scan it appears in, so the list may hold
                            // the same soldier several times.
                            soldierList.Add(soldier);
                            BulletAttackData newAttackData = AttackData.SkillComp?.CreateBulletAttackData(BallisticType.None, soldier);

                            if (newAttackData != null)
                            {
                                // E.g. Damage1 100, caster max HP 1000, Probability 0.05: the
                                // first scan deals 150, later scans 50.
                                newAttackData.SkillAttack(isFirst ? SkillConfig.Damage1 + AttackData.Origin.MaxHP * SkillConfig.Probability : AttackData.Origin.MaxHP * SkillConfig.Probability);
                                soldier.buffManager.AddFromSoldier(AttackData.Origin, AttackData.Skill, SkillConfig.BuffId[0]);
                            }
                        }
                    }
                    // Cleared after the first unpaused scan, even if nothing was hit.
                    isFirst = false;
                    // Scans run about once per second; the yield of null below adds one more
                    // frame.
                    yield return new WaitForSeconds(1f);
                }
                yield return null;
            }

            yield return null;

            foreach (var soldier in soldierList)
            {
                // Soldiers destroyed or dead since being hit are skipped.
                if (soldier != null && soldier.IsDeath == false)
                {
                    foreach (int b in SkillConfig.BuffId)
                    {
                        soldier.buffManager.Remove(b);
                    }
                }
            }
            StartCoroutine(Destory(true));
        }
    }
}
