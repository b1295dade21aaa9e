/*
 * Summon skill projectile that, once logic starts, works through the skill's Call list in a
 * coroutine and spawns units one at a time at the attack's start position, spaced by the matching
 * interval. Each unit follows the caster's terrain path, path and road ids, with its path index
 * found from the start position. When the list is done it raises OnMoveEnd and destroys itself; if
 * the caster is gone or dead midway, the coroutine stops without doing either.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class ShenShengZhaoHuan : BulletFX
    {
        public override void LogicStart()
        {
            base.LogicStart();
            StartCoroutine(Summon());
        }

        IEnumerator Summon()
        {
            SkillConfig skillConfig = AttackData.SkillConfig;
            for (int index = 0; index < skillConfig.Call.Count; index++)
            {
                // An entry is used only when CallNum and CallInterval both have an element at this
                // index; e.g. Call with 3 entries and CallNum with 2 skips the third.
                if (skillConfig.CallNum.Count >= index + 1 && skillConfig.CallInterval.Count >= index + 1)
                {
                    string call = skillConfig.Call[index];
                    int callNum = skillConfig.CallNum[index];

                    if (callNum > 0)
                    {
                        float callInterval = skillConfig.CallInterval[index];
                        for (int i = 0; i < callNum; i++)
                        {
                            // Checked before each spawn; yield break also skips SummonEnd, so
                            // OnMoveEnd is not raised here.
                            if (AttackData.Origin == null || AttackData.Origin.IsDeath)
                            {
                                yield break;
                            }
                            SummonItem(call);

                            // The wait follows every spawn, including the last of a group, so the
                            // next group starts one interval later.
                            yield return new WaitForSeconds(callInterval);
                        }
                    }
                }
            }
            SummonEnd();
        }

        /// <summary>
        /// 召唤单位
        /// </summary>
        void SummonItem(string call)
        {
            SoldierBase origin = AttackData.Origin;
            // CallNum is fixed at 1 because the loop above spawns units singly.
            SummonSoldier summonSoldier = new SummonSoldier
            {
                pos = AttackData.StartPos,
                Call = call,
                CallNum = 1,
                TerrainPath = origin.TerrainPath,
                PathID = origin.PathID,
                RoadID = origin.RoadID,
                CurPathIdx = SoldierBase.FindPathIndex(origin.TerrainPath, AttackData.StartPos),
            };
            AttackData.SkillComp.Summon(summonSoldier);
        }

        void SummonEnd()
        {
            AttackData.OnMoveEnd?.Invoke(AttackData, gameObject);
            StartCoroutine(Destory(true));
        }
    }
}
