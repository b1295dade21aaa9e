/*
 * Gives a skill's buffs, for a limited time, to every tower that accepts tower buffs and stands
 * inside an ellipse centred on the cast point. The buff goes to those towers' top soldiers, and
 * each affected tower gets an instantiated effect prefab. checkBuff decides range and expiry; it
 * runs at construction, after every BuildOperate_BuildingOver message and when each buff's
 * countdown finishes. Dispose removes all buffs and effects, drops the message handler and stops
 * the countdowns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.Exceptions;
using EVLARO.Core;
using UnityEngine.ResourceManagement.ResourceProviders;
using System;

namespace Worlds.Battle
{
    /// <summary>
    /// 圆环光效队塔增益（转动）
    /// </summary>
    public class TowerBuffRing2 : IActiveSkill, IDisposable
    {
        /// <summary>
        /// Start time of the cast. Expiry is always start plus KeepTime, however many times
        /// checkBuff re-runs.
        /// </summary>
        private readonly float _setBuffTime;
        Vector3 _point;
        SkillConfig _config;
        BattleWorld _world;
        int _towerIndex;
        /// <summary>
        /// Tower index to the instantiated effect and its two children. A present key with a null
        /// list marks a load in flight and blocks another load for that tower.
        /// </summary>
        Dictionary<int, List<GameObject>> _effect = new();
        List<Coroutine> _allDowncount = new();

        private TowerBuffRing2() { }
        public TowerBuffRing2(Vector3 point, SkillConfig config, BattleWorld world, int towerIndex)
        {
            _point = point;
            _config = config;
            _world = world;
            _towerIndex = towerIndex;

            _setBuffTime = world.WorldTime;

            checkBuff(point, config, world, towerIndex, _setBuffTime);
            foreach (var item in config.BuffId)
            {
                // Starts a countdown per buff id using that buff's KeepTime; when it ends,
                // checkBuff removes the expired buff.
                _allDowncount.Add(CoroutineHelper.Start(downcount(GlobalConfig.BuffIds[item].KeepTime, world)));
            }
            _world.Messenger.Add(BattleWorldMsgID.BuildOperate_BuildingOver, onBuildingOver);
        }

        private void onBuildingOver(object obj)
        {
            checkBuff(_point, _config, _world, _towerIndex, _setBuffTime);
        }

        private void checkBuff(Vector3 point, SkillConfig config, BattleWorld world, int towerIndex, float setBuffTime)
        {
            foreach (var buffIndex in config.BuffId)
            {
                BuffId buff = GlobalConfig.BuffIds[buffIndex];
                float buffOver = setBuffTime + buff.KeepTime;
                foreach (var tower in world.Terrain.TowerBases)
                {
                    bool isInRange = false;
                    if (world.WorldTime < buffOver)  // 如果buff还没结束
                    {
                        if(TowerTypeHelper.AcceptableTowerBuff(tower.TowerType))  // 如果这座塔能吃到buff
                        {
                            Vector3 towerPoint = tower.transform.position;
                            // Example: with DamageRange 4 the ellipse semimajor is 8, and the
                            // semiminor is 8 divided by EllipseCollider2D.W_H.
                            float semimajor = config.DamageRange * 2f;
                            float semiminor = semimajor / EllipseCollider2D.W_H;
                            if (VectorHelper.PointInEllipse(towerPoint, point, semimajor, semiminor)) isInRange = true;
                        }
                    }
                    if (isInRange)
                    {
                        // Only the first in-range buff for a tower starts an effect load, even if
                        // that load has not finished. Soldiers still get AddFromTower on each
                        // pass.
                        if (!_effect.ContainsKey(tower.TowerIndex))
                        {
                            addBuffEffect(tower, buff.Node, buff.TowerPrefab);
                        }
                        foreach (var soldier in tower.TopSoldiers)
                        {
                            soldier.buffManager.AddFromTower(tower, config.ID, buffIndex);
                        }
                    }
                    else
                    {
                        if (_effect.ContainsKey(tower.TowerIndex))
                        {
                            // A null list means the load has not finished. Removing the key tells
                            // addBuffEffect to destroy the instance on arrival.
                            foreach (var item in _effect[tower.TowerIndex] ?? new List<GameObject>())
                            {
                                GameObject.Destroy(item);
                            }
                            _effect.Remove(tower.TowerIndex);
                        }
                        foreach (var soldier in tower.TopSoldiers)
                        {
                            soldier.buffManager.Remove(buffIndex);
                        }
                    }
                }
            }
        }

        private void removeAll(Vector3 point, SkillConfig config, BattleWorld world, int towerIndex, float setBuffTime)
        {
            foreach (var buffIndex in config.BuffId)
            {
                foreach (var tower in world.Terrain.TowerBases)
                {
                    if (_effect.ContainsKey(tower.TowerIndex))
                    {
                        foreach (var item in _effect[tower.TowerIndex])
                        {
                            GameObject.Destroy(item);
                        }
                        _effect.Remove(tower.TowerIndex);
                    }
                    foreach (var soldier in tower.TopSoldiers)
                    {
                        soldier.buffManager.Remove(buffIndex);
                    }
                }
            }
        }

        private async void addBuffEffect(TowerBase tower, BoneNode node, string prefab)
        {
            // Reserves the tower slot before awaiting, so overlapping checkBuff passes cannot
            // start a duplicate load.
            _effect.Add(tower.TowerIndex, null);

            GameObject effect = await Addressables.InstantiateAsync("Battle/FX/Buff/" + prefab + ".prefab", tower.transform, false).Task;
            // The tower was cleared while loading, or another load already stored its effect, so
            // this instance is discarded.
            if (!_effect.ContainsKey(tower.TowerIndex) || _effect[tower.TowerIndex] != null)
            {
                GameObject.Destroy(effect);
                return;
            }

            List<GameObject> items = new();
            // Child 0 is used as the back layer and child 1 as the front layer, so the prefab must
            // have both.
            var back = effect.transform.GetChild(0).gameObject;
            var front = effect.transform.GetChild(1).gameObject;
            items.Add(effect);
            items.Add(back);
            items.Add(front);

            _effect[tower.TowerIndex] = items;
            tower.AddBuffEffect(node, back, front);
        }

        private IEnumerator downcount(float delay, BattleWorld world)
        {
            // Example: cast at WorldTime 20 with KeepTime 8; the loop yields each frame until
            // WorldTime is at least 28, then checkBuff sees the buff over and strips it
            // everywhere.
            float endTime = world.WorldTime + delay;
            while (world.WorldTime < endTime) yield return null;
            checkBuff(_point, _config, _world, _towerIndex, _setBuffTime);
        }

        /// <summary>
        /// Removes effects and buffs from every tower unconditionally, unsubscribes from building
        /// messages and stops countdowns that have handles.
        /// </summary>
        public void Dispose()
        {
            removeAll(_point, _config, _world, _towerIndex, _setBuffTime);
            _world.Messenger.Remove(BattleWorldMsgID.BuildOperate_BuildingOver, onBuildingOver);

            foreach (var item in _allDowncount)
            {
                if (item == null) continue;
                CoroutineHelper.Stop(item);
            }
            _allDowncount.Clear();
        }

    }
}
