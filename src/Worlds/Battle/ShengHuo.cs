/*
 * Fires a burning-area skill. The Ready and Charge animations lead into Cast, which plays a tower
 * Spine animation and launches a parabolic projectile from the soldier's arrow start point to the
 * GroupAlear position of the body's TowerBase. When the projectile lands, PlayAnim picks random
 * terrain points around that position and keeps them apart with IsNear, and combustionCreate
 * spawns a burning area with a buff-applying collider at each point. The finish of the skill's
 * lifecycle follows the Cast animation, not the projectile. The spawned areas are tracked so they
 * can be destroyed when the component is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using EVLARO.Core;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    // 圣火
    public class ShengHuo : DirectedSkillComp
    {
        /// <summary>
        /// 炮弹预制
        /// </summary>
        public GameObject BulltePrefab;
        /// <summary>
        /// 燃烧预制
        /// </summary>
        public GameObject ExplodePrefab;
        /// <summary>
        /// Every burning area spawned by combustionCreate is added here, so DestroyCombust can
        /// destroy them as a group.
        /// </summary>
        public List<GameObject> CombustionGameObjects = new List<GameObject>();
        /// <summary>
        /// Drop points chosen by PlayAnim, which IsNear checks every new candidate against. The
        /// shown code adds to this list but never empties it, so its points carry over from one
        /// cast to the next.
        /// </summary>
        List<Vector3> dropList = new List<Vector3>(); // 掉落列表
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            _ = _body.TowerBase.TowerBehaviour;
        }
        /// <summary>
        /// Disabling the component destroys every burning area it has spawned.
        /// </summary>
        void OnDisable()
        {
            DestroyCombust();
        }
        public override void LogicRun()
        {
            base.LogicRun();
            PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
        }

        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
        }

        private void Cast(SoldierAnimState state)
        {
            // Track 0 plays "2094" once, and AddAnimation queues the looping "Normal" after it
            // with zero delay, so the tower goes back to that loop afterwards.
            _body.TowerBase.MainSpine.AnimationState.SetAnimation(0, "2094", false);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "Normal", true, 0);
            
            Vector3 endPoint = _body.TowerBase.GroupAlear.transform.position;
            Vector3 startPoint = _body.GetArrowStartPos();
            GameObject bullet = GameObjectHelper.Copy(BulltePrefab, _world.Terrain.transform);
            ParabolaMoveComp parabolaMove = bullet.GetComponent<ParabolaMoveComp>();
            parabolaMove.StartPoint = startPoint;
            parabolaMove.EndPoint = endPoint;
            parabolaMove.Config = SkillConfig;
            // The landing point is delivered to onMoveEnd, which spawns the burning areas. The
            // skill's lifecycle is finished separately by the Cast animation through
            // onAnimPlayEnd.
            parabolaMove.OnMoveEnd += onMoveEnd;
            parabolaMove.enabled = true;

            bullet.gameObject.SetActive(true);

            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd, false, false));
        }

        private void onMoveEnd(Vector3 pos)
        {
            PlayAnim(pos);
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        private void PlayAnim(Vector3 pos)
        {

            Vector2 Power = new Vector2(SkillConfig.Damage1, SkillConfig.Damage2);
            float Combustion = SkillConfig.KeepTime;
            float DamageRange = SkillConfig.DamageRange;
            // Radius used to draw drop points. The points are drawn around GroupAlear, which is
            // also the projectile's end point; the landing position pos is not used to place them.
            float attackRange = 100;
            int CallNum = SkillConfig.CallNum[0];
            
            Vector3 terrainPoint = Vector3.zero;
            // Counting starts at the number of points already stored, so only the shortfall up to
            // CallNum is created. Example: with CallNum 3 and an empty dropList, i runs 0, 1, 2,
            // giving three points and three burning areas.
            for (int i = dropList.Count; i < CallNum; i++)
            {
                // When dropList is empty the first point is taken without a spacing check. Each
                // later point is drawn again until no stored point lies within 75 units of it.
                if (i == 0)
                {
                    terrainPoint = AttackCompute.RandomTerrainPoint(_body.TowerBase.GroupAlear.transform.position, attackRange, SkillConfig.ThrSkillTag);
                    dropList.Add(terrainPoint);
                }
                else
                {
                    do
                    {
                        terrainPoint = AttackCompute.RandomTerrainPoint(_body.TowerBase.GroupAlear.transform.position, attackRange, SkillConfig.ThrSkillTag);
                    } while (IsNear(terrainPoint));

                    dropList.Add((terrainPoint));
                }
                var endPoint = terrainPoint;

                combustionCreate(endPoint, Power, Combustion, DamageRange, new Faction[] { Faction.Offensive });
            }
        }
        /// <summary>
        /// 判断新的位置和已有的是不是相临,距离相近 (影响播放特效)
        /// </summary>
        /// <param name="mPos"></param>
        /// <returns></returns>
        public bool IsNear(Vector3 mPos)
        {
            bool hasNear = false;



            foreach (Vector3 px in dropList)
            {

                // The comparison is strict, so a point exactly 75 away does not count as near. An
                // empty dropList returns false.
                if ((px - mPos).magnitude < 75)
                {
                    hasNear = true;
                    break;
                }

            }
            return hasNear;
        }
        /// <summary>
        /// 技巧创建火球
        /// </summary>
        /// <param name="point">创建地点</param>
        /// <param name="power">召唤能力</param>
        /// <param name="combustion">可燃烧时间</param>
        /// <param name="boomRadius">爆炸半径</param>
        /// <param name="alearFaction">受影响的阵营</param>
        private void combustionCreate(Vector3 point, Vector2 power, float combustion, float boomRadius, Faction[] alearFaction)
        {
            GameObject combustion_p = GameObjectHelper.Copy(ExplodePrefab, _world.Terrain.transform);
            CombustionGameObjects.Add(combustion_p);
            Transform trsf = combustion_p.transform;
            trsf.position = point;
            combustion_p.GetComponent<BulletDayNight>()?.Init();
            float boomRange = SkillConfig.DamageRange;
            List<int> buffTds = SkillConfig.BuffId;
            // BuffAddArea is taken from the collider's own GameObject. It is set to apply the
            // configured BuffId list to Offensive-faction soldiers that walk, and it credits the
            // origin soldier and the skill of _attackData.
            CapsuleCollider2D bulletColl = combustion_p.GetComponent<CapsuleCollider2D>();
            BuffAddArea buffAddArea = bulletColl.GetComponent<BuffAddArea>();
            buffAddArea.BuffIds = buffTds.ToArray();
            buffAddArea.Factions = new Faction[] { Faction.Offensive };
            buffAddArea.FromSoldier = _attackData.Origin;
            buffAddArea.FromSoldierSkill = _attackData.Skill;
            buffAddArea.NoLife = false;
            buffAddArea.MovingType = new MovingType[] { MovingType.Walk };
            buffAddArea.transform.position = point;
            // The capsule is sized as an ellipse. For example, with DamageRange 50 and an
            // EllipseCollider2D.W_H of 2, the size is 100 by 50. The width is always twice the
            // range.
            Vector2 vector2 = new Vector2(boomRange * 2, boomRange * 2 / EllipseCollider2D.W_H);
            bulletColl.size = vector2;
        }

        private void DestroyCombust()
        {
            foreach (var item in CombustionGameObjects)
            {
                Destroy(item);//死亡之后留下的炸弹
            }
            // Assigning a new list drops the references to the destroyed objects, so a later cast
            // starts with an empty tracking list.
            CombustionGameObjects = new List<GameObject>();
        }
    }
}
