/*
 * While enabled, turns each BullteAttack message into a bullet object, loaded by the skill
 * config's BulletName under the terrain and sorted by the attacker's canvas order or height. The
 * skill then picks how the bullet moves: placed on the target at once, flown straight with homing
 * each frame, or held for a thunder animation. Each of these paths ends by calling the message's
 * OnMoveEnd with the bullet object. A static helper also projects how far a soldier advances along
 * its path in a given time.
 */
using System;
using System.Collections;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System.Collections.Generic;
using Spine.Unity;
using Worlds.Battle.Bullet;
using System.Linq;
using Spine;

namespace Worlds.Battle
{
    public class OrbitPartOutput : IPartOutput
    {
        /// <summary>
        /// Shared across instances and never reset, so bullet names stay unique for the whole run.
        /// </summary>
        public static int BullteIndex = 0;
        // -------------------- 属性声明 --------------------
        private BattleWorld _world;
        private List<SkillNames> _filter;
        private Transform _terrain;

        // -------------------- unity回调区域 --------------------
        public OrbitPartOutput(BattleWorld world)
        {
            _world = world;
            _filter = new List<SkillNames>();
            _terrain = _world.Terrain.transform;
        }

        public void Dispose()
        {
            // Coroutines stop before _world is nulled, because beeline reads _world every frame.
            CoroutineHelper.StopAll();
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }
        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.BullteAttack, onSoldier_Attack);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.BullteAttack, onSoldier_Attack);
        }

        public void LogicUpdate()
        {

        }

        private void onSoldier_Attack(object obj)
        {
            BulletAttackData data = (BulletAttackData)obj;
            // Skipped when the skill has no config or is in _filter, which starts empty.
            if (data.SkillConfig == null || _filter.Contains(data.Skill))
            {
                return;
            }

            //生成轨道
            GameObject go = Addressables.InstantiateAsync($"OrbitPart/{data.SkillConfig.BulletName}.prefab", _terrain).WaitForCompletion();
            go.name = $"{data.Skill}_{data.Origin.SoldierIndex}_{BullteIndex++}";
            Canvas canvas = data.Origin.transform.GetComponent<Canvas>();
            // Example: no Canvas and an attacker at y 123.7 give order 123, so SetOrder receives
            // 1230.
            int order = canvas == null ? (int)data.Origin.transform.position.y : canvas.sortingOrder;
            go.transform.GetComponent<BattleRenderHeight>()?.SetOrder(order * 10);

            // Skills not listed here get a bullet object that nothing moves and no OnMoveEnd call.
            switch (data.Skill)
            {
                case SkillNames.ArrJianYu:
                    TargetHead(go.transform, data);
                    break;
                case SkillNames.Caster1Attack:
                case SkillNames.ShenHuo:
                case SkillNames.HuoYun:
                case SkillNames.ShouHuZhou:
                    CoroutineHelper.Start(beeline(go.transform, data));
                    break;           
                case SkillNames.TiTanAnger:
                    CoroutineHelper.Start(TiTanAnger(go.transform, data));
                    break;
            }
        }

        IEnumerator beeline(Transform bullet, BulletAttackData attackData)
        {
            //开始
            bullet.AsRT().position = attackData.StartPos;
            Vector3 up = (attackData.PredictPos - attackData.StartPos).normalized;
            if(up != Vector3.zero)
            {
                bullet.up = up;
            }

            SkillConfig skillConfig = attackData.SkillConfig;
            // 450 applies only to a null config, which onSoldier_Attack already rules out.
            float velocity = skillConfig == null ? 450 : skillConfig.FlySpeed;
            var dict = _world.Part<DataManager>().Soldiers;
            //移动
            bullet.position = attackData.StartPos;
            Vector3 offset = Vector3.zero;
            if (dict.ContainsKey(attackData.Target.SoldierIndex))
            {
                offset = (Vector3)dict[attackData.Target.SoldierIndex].Config.GraphicOffset;
            }
            do
            {
                // Yields before each step, so the first move comes a frame after spawning; while
                // GamePause is set, the bullet waits in place.
                yield return null;
                if (!_world.GamePause)
                {
                    // Retargets each frame while the target is in the dictionary; after it is
                    // removed, the bullet finishes at the last predicted point.
                    if (dict.ContainsKey(attackData.Target.SoldierIndex))
                    {
                        var soldier = dict[attackData.Target.SoldierIndex];
                        
                        attackData.PredictPos = soldier.GetAttackedPos();
                    }
                    bullet.position = Vector3.MoveTowards(bullet.position, attackData.PredictPos , velocity * _world.WorldDeltaTime);
                    bullet.up = (attackData.PredictPos - bullet.position).normalized;
                }
            } while (!bullet.position.Approximately(attackData.PredictPos));

            attackData.OnMoveEnd?.Invoke(attackData, bullet.gameObject);
        }

        void TargetHead(Transform bullet, BulletAttackData attackData)
        {
            var dict = _world.Part<DataManager>().Soldiers;
            // The target must still be in the soldier dictionary, otherwise the indexer throws.
            attackData.PredictPos = dict[attackData.Target.SoldierIndex].LocalPos;
            bullet.AsRT().position = attackData.PredictPos;
            attackData.OnMoveEnd?.Invoke(attackData, bullet.gameObject);
        }

        IEnumerator TiTanAnger(Transform bullet, BulletAttackData attackData)
        {
            bullet.AsRT().position = attackData.StartPos;
            var skeleton = bullet.GetComponent<SkeletonGraphic>();
            skeleton.AnimationState.SetAnimation(0, "ThunderSky_01",true);
            _world.Messenger.Broadcast(BattleWorldMsgID.ElectricShock,attackData.StartPos);
            var time = skeleton.skeletonDataAsset.GetAnimationStateData().SkeletonData.FindAnimation("ThunderSky_01").Duration;
            // WaitForSeconds counts Unity's scaled time, not the world delta time that beeline
            // uses.
            yield return new WaitForSeconds(time);
            attackData.OnMoveEnd?.Invoke(attackData, bullet.gameObject);
        }

        /// <summary>
        /// Walks the path backward from pathIdx - 1 toward index 0, adding each point reached
        /// within time at velocity and cutting the last segment short; every point is shifted by
        /// spineOffset.
        /// </summary>
        public static List<Vector3> GetSoldierMoveOrbit(float time, Vector3 spineOffset, float velocity, Vector3 curPos, int pathIdx, List<Vector3> path)
        {
            List<Vector3> orbit = new List<Vector3>();
            int placeIdx = pathIdx - 1;
            Vector3 targetPos = Vector3.zero;
            Vector3 startPos = curPos;
     
            orbit.Add(startPos + spineOffset);

            // With pathIdx 0 there is no point ahead, so the start is returned twice.
            if (placeIdx < 0)
            {
                orbit.Add(startPos + spineOffset);
                return orbit;
            }

            do
            {
                targetPos = path[placeIdx];
                float arriveTime = (targetPos - startPos).magnitude / velocity;//到达每个点的时间
                if(arriveTime < time)
                {
                    time -= arriveTime;
                }
                else
                {
                    // Example: start (0,0), velocity 5, time 3, path[1] (0,10), path[0] (0,20),
                    // pathIdx 2: the first leg takes 2 seconds and leaves 1, so the orbit is
                    // start, (0,10), (0,15).
                    targetPos = startPos + (targetPos - startPos).normalized * time * velocity;
                    time = 0;
                }

                startPos = targetPos;
                orbit.Add(startPos + spineOffset);
                placeIdx--;

            } while (placeIdx>=0 && time>0);

            return orbit;
        }
    }
}
