/*
 * Lingering area skill. LogicStart reads the allowed factions and moving types from the skill
 * component's data and starts CallSkill. CallSkill keeps scanning an elliptical area around the
 * start position for KeepTime of world time, remembering matching soldiers and giving them the
 * skill's buffs when they lack the first one. When the time runs out, each remembered soldier
 * still alive loses all those buffs and the object is destroyed. Attack is empty, so all effects
 * come from this coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Worlds.Battle.Bullet
{
	public class CaiQiZongHeng : BulletFX
    {
        MovingType[] AlertMovingState = new MovingType[] {};

        Faction[] AlertFactions;

        public override void LogicStart()
        {
            // The filters come from SkillComp.Data rather than the shooter's config, and they are
            // set before base.LogicStart.
            AlertFactions = AttackData.SkillComp.Data.Factions.ToArray();
            AlertMovingState = AttackData.SkillComp.Data.MovingTypes.ToArray();
            base.LogicStart();
            StartCoroutine(CallSkill());
        }

        private IEnumerator CallSkill()
        {
            // The area stays at StartPos for the whole duration, not at the bullet's current
            // position.
            Vector3 bulltePos = AttackData.StartPos;
            var SkillConfig = AttackData.SkillConfig;
            float _boomRadius = SkillConfig.DamageRange;
            float startTime = _world.WorldTime;
            float delay = AttackData.SkillConfig.KeepTime;
            List<SoldierBase> soldierList = new List<SoldierBase>();
            // Elapsed time is measured with _world.WorldTime; while the game is paused, the loop
            // only yields a frame and does no scan.
            while (_world.WorldTime - startTime < delay)
            {
                if (!_world.GamePause)
                {
                    var collider = Physics2D.OverlapCapsuleAll(bulltePos, new Vector2(2 * _boomRadius, 2 * _boomRadius / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
                    foreach (var collider2D in collider)
                    {
                        var soldier = collider2D.GetComponent<SoldierBase>();
                        if (soldier != null
                            && !soldier.IsDeath
                            && System.Array.Exists(AlertFactions, f => f == soldier.Faction)
                            && System.Array.Exists(AlertMovingState, a => a == soldier.MovingType))
                        {
                            if (!soldierList.Contains(soldier))
                            {
                                soldierList.Add(soldier);
                            }
                            // Only BuffId[0] is checked, so a soldier keeps its buffs until that
                            // first one is gone, and then all listed buffs are added again.
                            if (!soldier.buffManager.HaveBuffId(SkillConfig.BuffId[0]))
                            {
                                AddBuffFromBullet(soldier);
                            }
                        }
                    }
                    // Scans are spaced by a 0.5 s Unity wait plus one more frame.
                    yield return new WaitForSeconds(0.5f);
                }
                yield return null;
            }
            yield return null;
            // The list keeps everyone ever matched, so soldiers who left the area are cleared too;
            // dead or destroyed ones are skipped.
            foreach (var soldier in soldierList)
            {
                if (soldier != null && !soldier.IsDeath) 
                {
                    foreach (var id in SkillConfig.BuffId)
                    {
                        soldier.buffManager.Remove(id);
                    }
                }
            }
             UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// 添加Buff
        /// </summary>
        /// <param name="t"></param>
        public void AddBuffFromBullet(SoldierBase t = null)
        {
            // Does nothing without a skill config or a target; otherwise, it adds every buff id,
            // crediting the shooter and the skill ID.
            if (AttackData.SkillConfig == null)
            {
                return;
            }
            if (t == null)
            {
                Debug.Log("[Buff]附加Buff的目标为空");
                return;
            }
            foreach (var id in AttackData.SkillConfig.BuffId)
            {
                t.buffManager.AddFromSoldier(AttackData.Origin, AttackData.SkillConfig.ID, id);
            }
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public override void Attack()
        {
        }
    }
}
