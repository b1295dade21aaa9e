/*
 * Drops a meteor and fires on its own from Update rather than through LogicRun. It depends on the
 * body's ShangQiang skill: it casts only while that skill is idle in its Climb state, the body is
 * climbing down, and the first hero stands on a 道路 tile. A cast marks both skills busy, plays a
 * climb animation on the ShangQiang graphic and starts a coroutine. A SkillAttack event on that
 * graphic clears both busy flags again. The coroutine shows an arrow at the hero's position, drops
 * the meteor after KeepTime, damages soldiers in an ellipse, then summons soldiers onto the path
 * at the impact point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVLARO.Core;
using Spine;
using UnityEngine;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

namespace Worlds.Battle
{
    /// <summary>
    /// 召唤陨石技能
    /// </summary>
    public class ZhaoHuanYunShi : DirectedSkillComp
    {
        /// <summary>
        /// These four prefabs are each copied onto the terrain during meteorite.
        /// </summary>
        public GameObject MeteoritePrefab;
        public GameObject ArrowPrefab;
        public GameObject MeteoriteExpandPrefab;
        public GameObject CraterPrefab;

        private ShangQiang _shangQiang;
        /// <summary>
        /// True from the cast until the ShangQiang SkillAttack event, which blocks a second cast in
        /// between.
        /// </summary>
        private bool _cast = false;

        private Hero _heroPart;
        /// <summary>
        /// The hero's position is captured at cast time, so the meteor lands there even if the hero
        /// moves.
        /// </summary>
        private Vector3 _endPoint;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = true;
            Data.AttackType = SkillAttackType.Summon;
            Data.Order = 11;
            Data.TriggerOnNoEnemy = true;
            Data.TriggerOnMove = true;
            // The body must own a ShangQiang skill: Find returns null otherwise, and the next line
            // then throws.
            _shangQiang = (ShangQiang)body.skillManager.Skills.Find((s) => s.ID == SkillNames.ShangQiang);
            // This listens on the ShangQiang graphic's own Spine event, not on the body's frame
            // event.
            _shangQiang.ShangQiangGraphic.AnimationState.Event += onEvent;
            _heroPart = world.Part<Hero>();
        }

        public override bool CanRun()
        {
            if (_shangQiang == null)
            {
                return false;
            }

            if (_body == null)
            {
                return false;
            }

            if (_heroPart == null)
            {
                return false;
            }

            if (_heroPart.Heros == null)
            {
                return false;
            }

            // Every condition must hold. For example, ShangQiang already running, or in any state
            // other than Climb, blocks the cast.
            return !_shangQiang.SkillRun &&
                   _body.MovingType == MovingType.Climb_DOWN &&
                   _shangQiang.State == ShangQiang.ShangQiangState.Climb &&
                   _heroPart.Heros[0] != null &&
                   !_cast && heroInRoad(_heroPart.Heros[0].transform.position);
        }

        bool heroInRoad(Vector3 p)
        {
            // A raycast with a zero direction returns every collider that contains the point; the
            // hero counts as on the road if any of them reports 道路 terrain.
            var r = Physics2D.RaycastAll(p, Vector2.zero);
            return Array.Exists(r, (h) => h.collider.GetComponent<ITerrainType>()?.GetTerrainType() == TerrainType.道路);
        }

        private void Update()
        {
            // Checked every frame, and the cooldown check also keeps casts at least Data.Cd apart
            // from LastRunAt.
            if (!CanRun() || ! IsCdCool)
            {
                return;
            }

            castSkill();
        }

        private void castSkill()
        {
            Debug.Log("[FG] 召唤陨石");
            _cast = true;
            _shangQiang.SkillRun = true;
            // The cooldown starts from the moment of the cast.
            LastRunAt = _world.WorldTime;
            _shangQiang.ShangQiangGraphic.AnimationState.SetAnimation(0, "General/HaiJie", false);
            _shangQiang.ShangQiangGraphic.AnimationState.AddAnimation(0, "General/Climb_B", true, 0.0f);
            _endPoint = _heroPart.Heros[0].transform.position;
          CoroutineHelper.Start(meteorite());
        }

        private void onEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // The event's string form is compared with the enum name, so the Spine event must
            // carry exactly that name.
            if (e.ToString() == SpineAnimFrameEventName.SkillAttack.ToString())
            {
                _shangQiang.SkillRun = false;
                _cast = false;
            }
        }

        IEnumerator meteorite()
        {
            // A local copy keeps this meteor's target fixed even if _endPoint is overwritten
            // later.
            var endPoint = _endPoint;
            var aObj = GameObjectHelper.Copy(ArrowPrefab, _world.Terrain.transform);
            aObj.transform.position = endPoint;
            yield return new WaitForSeconds(SkillConfig.KeepTime);

            MonoSingleton<AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
            // The meteor starts 1500 units above the target and 1500 units to the side opposite
            // the target's x sign. For example, a target at x = 200 gives a start x of −1300.
            var startPoint = endPoint + new Vector3(endPoint.x > 0 ? -1500 : 1500, 1500, 0);
            var mObj = GameObjectHelper.Copy(MeteoritePrefab, _world.Terrain.transform);
            mObj.transform.position = startPoint;
            mObj.transform.up = (endPoint - startPoint).normalized;
            // Flight time is distance divided by FlySpeed. For example, the fixed offset gives a
            // distance of about 2121 (1500·√2), so a FlySpeed of 1000 gives about 2.12 seconds.
            float moveTime = (endPoint - startPoint).magnitude / SkillConfig.FlySpeed;
            float startTime = _world.WorldTime;
            while (_world.WorldTime < startTime + moveTime)
            {
                mObj.transform.position =
                    Vector3.Lerp(startPoint, endPoint, (_world.WorldTime - startTime) / moveTime);
                yield return null;
            }

            // The meteor is snapped to the end point because the fraction on the last loop frame
            // stays below 1.
            mObj.transform.position = endPoint;
            Object.Destroy(mObj);
            Object.Destroy(aObj);
            var craterObj = GameObjectHelper.Copy(CraterPrefab, _world.Terrain.transform);
            craterObj.transform.position = endPoint;
            var alertFactions = _body.Config.AlertFactions;
            var alertMovingState = SkillConfig.MovingTypes.ToArray();
            // The capsule is 2·DamageRange wide, and its height is divided by
            // EllipseCollider2D.W_H to form an ellipse. For example, DamageRange 100 and W_H 2
            // give 200 by 100.
            var colliders = Physics2D.OverlapCapsuleAll(endPoint, new Vector2(SkillConfig.DamageRange * 2, SkillConfig.DamageRange * 2 / EllipseCollider2D.W_H), CapsuleDirection2D.Horizontal, 0);
            var soldiers = new List<SoldierBase>();
            foreach (var collider in colliders)
            {
                var soldier = collider.GetComponent<SoldierBase>();
                if (soldier != null && !soldier.IsDeath && !soldier.NoLife &&
                    Array.Exists(alertFactions, (f) => f == soldier.Faction))
                {
                    // The Contains check lists a soldier with several colliders only once.
                    if (Array.Exists(alertMovingState, (a) => a == soldier.MovingType) && !soldiers.Contains(soldier))
                    {
                        soldiers.Add(soldier);
                    }
                }
            }

            // Tells scoring whether the impact hit no soldier at all.
            _world.Part<ScorePart>().SetSKill_4005_Miss(soldiers.Count == 0);
            SetAttackData(BallisticType.None);
            foreach (var soldier in soldiers)
            {
                _attackData.Target = soldier;
                _attackData.SkillAttack(SkillConfig.Damage2);
            }

            var expandObj = GameObjectHelper.Copy(MeteoriteExpandPrefab, _world.Terrain.transform);
            expandObj.transform.position = endPoint;
            yield return new WaitForSeconds(0.433f);
            Object.Destroy(expandObj);
            // The path found at the impact point supplies the road, path and starting index for
            // every summoned soldier.
            var (roadID, pathID, idx, points) = _world.Part<SoldierBuilderManager>().FindPathByPoint(endPoint);
            for (int i = 0; i < SkillConfig.CallNum[0]; i++)
            {
                // Summons are spaced 50 units to the right of the impact. For example, CallNum[0]
                // = 3 gives x offsets of 0, 50 and 100.
                var pos = endPoint + i * Vector3.right * 50;
                var data = new SummonSoldier()
                {
                    pos = pos,
                    Call = SkillConfig.Call[0],
                    CallNum = 1,
                    TerrainPath = points,
                    PathID = pathID,
                    RoadID = roadID,
                    CurPathIdx = idx,
                    playIdleAnima = true,
                };
                Summon(data);
            }

            Object.Destroy(craterObj);
        }
    }
}
