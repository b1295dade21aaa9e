/*
 * A summon skill that drops a series of strikes around the target. Each strike spawns an effect
 * prefab, summons one soldier onto a random offensive path of the caster's road, and deals Damage1
 * to every soldier caught in an ellipse around the strike point. LogicRun stores the target's
 * position as PredictPos and starts the Ready, Charge, Cast, Finish animation chain. At Cast, the
 * target's attacked position becomes the fixed centre, and a coroutine spaces the strikes by
 * CallInterval[0] seconds of world time.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelneVik;

namespace Worlds.Battle
{
    /// <summary>
    /// 116 天罚
    /// </summary>
    public class TiTanPenalty : DirectedSkillComp
    {
        [Header("召唤的prefab")]
        public GameObject Prefab;

        /// <summary>
        /// 重设配置
        /// </summary>
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);

            Data.AttackType = SkillAttackType.Summon;
            Data.TriggerOnMove = true;
        }

        /// <summary>
        /// 开始释放技能
        /// </summary>
        public override void LogicRun()
        {
            _attackData.PredictPos = Target.transform.position;
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
        }

        /// <summary>
        /// 蓄力状态
        /// </summary>
        private void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));

        }

        /// <summary>
        /// 动作效果
        /// </summary>
        private void Cast(SoldierAnimState state)
        {
            // The centre is read only once, here, so later strikes stay around where the target
            // was at cast time even if it moves.
            CoroutineHelper.Start(summon(_world,_attackData.GetTargetAttackedPos()));
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));

            //SFX_Skill1040_01
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_Skill1040_01");
        }

        private void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish, null));
        }

        private IEnumerator summon(BattleWorld world, Vector3 startPoint)
        {
            // KeepTime doubles as the strike count.
            int attackCount = NumberHelper.ToInt32(SkillConfig.KeepTime);

            for (int i = 0; i < attackCount; i++)
            {
                // Each strike lands at a new random point within DamageRange of the fixed centre.
                Vector3 pos = startPoint.RandomInCircle(SkillConfig.DamageRange);
                attack(world, pos);
                float endTime = _world.WorldTime + SkillConfig.CallInterval[0];
                while (_world.WorldTime < endTime)
                {
                    yield return null;
                }
            }
        }

        void attack(BattleWorld world, Vector3 startPoint)
        {
            var go = Prefab.Copy(_body.transform.parent);
            go.transform.position = startPoint;
            createSoldier(startPoint, SkillConfig.Call[0]);

            // Area is passed to OverlapEllipseSoldier as the fixed size of the hit zone and does
            // not depend on DamageRange.
            int Area = 50;
            Faction[] factions = Data.Factions.ToArray();
            MovingType[] movingTypes = SkillConfig.MovingTypes.ToArray();
            var targets = AttackCompute.OverlapEllipseSoldier(Area, startPoint, factions, movingTypes);
            foreach (SoldierBase soldier in targets)
            {
                // The shared _attackData is retargeted to each hit soldier before SkillAttack, so
                // after the loop it points at the last soldier hit.
                _attackData.Target = soldier;
                _attackData.SkillAttack(SkillConfig.Damage1);
            }
        }

        private void createSoldier(Vector3 pos, string soldierId)
        {
            CurvyPath path = randomDrawLine();
            // The path's sibling index under its parent is used as PathID and is mapped to a road
            // ID through SoldierBuilderManager.
            int index = path.transform.GetSiblingIndex();
            List<Vector3> localPath = path.GetLocalPath();
            // CurPathIdx is the index that FindPathIndex finds for the strike point on the chosen
            // path.
            int pathIdx = SoldierBase.FindPathIndex(localPath, pos);

            SummonSoldier summon = new()
            {
                pos = pos,
                Call = soldierId,
                CallNum = 1,//数量
                TerrainPath = localPath,
                PathID = index,
                RoadID = _world.Part<SoldierBuilderManager>().GetRoadID(index),
                CurPathIdx = pathIdx,
                IsSummonSoldier = false//是否是召唤类的，以blocker开头的兵
            };

            Summon(summon);
        }

        /// <summary>
        /// Only offensive paths whose names end in "_" followed by the caster's RoadID belong to
        /// the caster's road; for RoadID 2 the suffix is "_2". One of the matching paths is picked
        /// at random.
        /// </summary>
        private CurvyPath randomDrawLine()
        {
            //先随机让近卫兵从哪条路线出
            string roadKey = "_" + _body.RoadID.ToString();
            List<Transform> roads = new();
            foreach (Transform item in _world.Terrain.OffensivePaths)
            {
                if (item.name.EndsWith(roadKey))
                {
                    roads.Add(item);
                }
            }
            Transform line = roads.Random();
            return line.GetComponent<CurvyPath>();
        }

    }
}
