/*
 * Mirror-copy skill. It gathers living soldiers of the skill's factions and moving types in a
 * capsule around the start position and picks the nearest one with LifeLevel below 5. It then
 * summons, for the caster, a soldier of the same type on a random offensive path of the same road.
 * The copy takes the source's HP, a cyan tint and the skill's buffs, and both soldiers play a copy
 * effect sized by the source graphic. At most one soldier is copied per cast, and the object
 * removes itself after KeepTime seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using EVLARO.Core;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using Spine.Unity;
using UnityEngine.UI;

namespace Worlds.Battle.Bullet
{
    public class JingXiangShuiJing : BulletFX
    {
        Faction[] AlertFactions = null;
        MovingType[] AlertMovingState = new MovingType[0];
        public override void LogicStart()
        {
            AlertFactions = AttackData.SkillComp.Data.Factions.ToArray();
            AlertMovingState = AttackData.SkillComp.Data.MovingTypes.ToArray();
            base.LogicStart();
            StartCoroutine(CallSkill());
        }
        IEnumerator CallSkill()
        {

            Vector3 pos = AttackData.StartPos;
            float damage = AttackData.SkillConfig.DamageRange;
            List<SoldierBase> SoldierList = new List<SoldierBase>();
            // Example: DamageRange 80 gives a capsule 160 wide and 160 / W_H tall.
            Vector3 size = new Vector3(2 * damage, 2 * damage / EllipseCollider2D.W_H);

            Collider2D[] hits = Physics2D.OverlapCapsuleAll(pos, size, CapsuleDirection2D.Horizontal, 0);

            //攻击选区
            foreach (var hit in hits)
            {
                SoldierBase soldier = hit.GetComponent<SoldierBase>();

                if (soldier != null && !soldier.IsDeath
                    && Array.Exists(AlertFactions, (f) => { return f == soldier.Faction; })
                    && Array.Exists(AlertMovingState, (a) => { return a == soldier.MovingType; }))
                {
                    SoldierList.Add(soldier);
                }
            }
            if (SoldierList.Count > 0)
            {
                // Sorts ascending by distance to this effect, truncated to whole units before
                // subtracting, so soldiers within the same unit compare equal.
                SoldierList.Sort((l, r) =>
                      (int)(transform.position - l.transform.position).magnitude - (int)(transform.position - r.transform.position).magnitude
                );
                foreach (var i in SoldierList)
                {
                    // Soldiers with LifeLevel 5 or more are passed over; the first lower one is
                    // copied and the loop stops.
                    if (i.Config.LifeLevel < 5)
                    {
                        onCallMercenary(i);
                        break;
                    }
                }
            }
            yield return new WaitForSeconds(AttackData.SkillConfig.KeepTime);
            Destroy(this.gameObject);
        }
        /// <summary>
        /// Builds the copy in order: landing point, path, summon, state sync, buffs, then effects
        /// on both soldiers. Every step after Summon works on the first returned soldier only.
        /// </summary>
        void onCallMercenary(SoldierBase soldier)
        {

            //计算目的地
            bool tag = false; // 用于检测是否找到合法位置
            Vector3 pos = Vector3.zero; // 初始化敌方小兵的位置
            // Picks random terrain points up to 150 around the source until one lies on a collider
            // of terrain type 道路. The loop also ends, keeping that last non-road point, once a
            // pick lands 40 or more away.
            do
            {
                pos = AttackCompute.RandomTerrainPoint(soldier.transform.position, 150f, AttackData.SkillConfig.ThrSkillTag);
                // A zero-direction raycast returns every collider that covers the point.
                tag = System.Array.Exists(Physics2D.RaycastAll(pos, Vector2.zero), hit =>
                {
                    TerrainType? terrainType1 = hit.collider.GetComponent<ITerrainType>()?.GetTerrainType();
                    return terrainType1 == TerrainType.道路;
                });
                if (tag)
                {
                    break;
                }
            } while ((pos - soldier.transform.position).magnitude < 40);
            Vector3 point = pos;
            //获取角色候选路线
            var path = randomDrawLine(soldier.RoadID);
            // The path's sibling position under its parent serves as the path index, which
            // SoldierBuilderManager maps to a road id.
            int roadPathIndex = path.transform.GetSiblingIndex(); // 获取路径在 RoadPaths 中的下标
            var apath = path.GetLocalPath();
            SummonSoldier s = new SummonSoldier()
            {
                pos = point,
                Call = soldier.Config.SoldierType,
                CallNum = 1,
                TerrainPath = apath,
                PathID = roadPathIndex,
                RoadID = _world.Part<SoldierBuilderManager>().GetRoadID(roadPathIndex),
                CurPathIdx = SoldierBase.FindPathIndex(apath, point),
                playIdleAnima = true
            };
            List<SoldierBase> list = AttackData.SkillComp.Summon(s);
            //同步敌方角色状态
            list[0].HP = soldier.HP;
            // RGB 0, 0.95, 1 tints the copy cyan.
            list[0].SpineController.Graphic.color = new Color(0f, 0.95f, 1f, 1f);

            foreach (int i in AttackData.SkillConfig.BuffId)
            {
                // Each buff is attributed to the caster and tagged with the skill config id.
                list[0].buffManager.AddFromSoldier(AttackData.Origin, AttackData.SkillConfig.ID, i);
            }
            string prefabName
                = "Battle/FX/Bullet/"
                + (soldier.Config.GraphicSize.x > 35 ? "YingFu_FuZhi_Big" : "YingFu_FuZhi_Small")
                + ".prefab";
            // WaitForCompletion blocks until Addressables has made the instance, so it can be
            // parented and zeroed in the same frame.
            GameObject effect = Addressables.InstantiateAsync(prefabName, soldier.transform).WaitForCompletion();
            effect.transform.localPosition = Vector3.zero;
            effect.GetComponent<BulletDayNight>()?.Init();
            // Each effect destroys itself when its FX finishes playing.
            effect.GetComponent<FX>().PlayEndAction = () =>
            {
                Destroy(effect);
            };

            GameObject effect1 = Addressables.InstantiateAsync(prefabName, list[0].transform).WaitForCompletion();
            effect1.transform.localPosition = Vector3.zero;
            effect1.GetComponent<BulletDayNight>()?.Init();
            effect1.GetComponent<FX>().PlayEndAction = () =>
            {
                Destroy(effect1);
            };
        }
        /// <summary>
        /// Returns the CurvyPath of a random offensive path whose name contains an underscore
        /// followed by the road id. For example, road 3 matches any name containing "_3".
        /// </summary>
        PelneVik.CurvyPath randomDrawLine(int roadId)
        {
            string matchingStr = "_" + roadId.ToString();

            // 创建一个存储匹配路线的临时列表
            var filteredPaths = new List<Transform>();

            // 遍历所有进攻路线
            foreach (Transform path in _world.Terrain.OffensivePaths)
            {
                // 检查路线名称是否包含匹配字符串
                if (path.name.IndexOf(matchingStr) != -1)
                {
                    filteredPaths.Add(path); // 添加到匹配列表
                }
            }

            // 随机选择一个匹配路线
            var path2 = filteredPaths.Random();
            // 获取所选路线的 CurvyPath 组件
            var path3 = path2.GetComponent<PelneVik.CurvyPath>();

            // 返回匹配路线
            return path3;
        }
        public override void Attack() { }
    }
}
