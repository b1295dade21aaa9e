/*
 * Grants a timed skill buff to each buff-accepting tower inside an ellipse around the cast point.
 * It adds the buff to the tower's top soldiers and shows an effect prefab on the tower. The
 * constructor stamps the start time and runs checkBuff. checkBuff runs again on each
 * BuildOperate_BuildingOver message and when each buff's countdown coroutine ends, so towers and
 * soldiers present later are picked up and expired buffs are stripped. Dispose clears everything
 * and stops the coroutines.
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
    /// 圆环光效队塔增益(不转)
    /// </summary>
    public class TowerBuffRing : IActiveSkill, IDisposable
    {
        /// <summary>
        /// World time at construction. Every expiry check measures KeepTime from this value, so
        /// later re-runs never extend a buff.
        /// </summary>
        private readonly float _setBuffTime;
        Vector3 _point;
        SkillConfig _config;
        BattleWorld _world;
        int _towerIndex;
        /// <summary>
        /// Maps tower index to [prefab instance, back child, front child]. A key with a null value
        /// means the prefab is still loading, and the key alone stops a second load for that tower.
        /// </summary>
        Dictionary<int, List<GameObject>> _effect = new();
        List<Coroutine> _allDowncount = new();

        private TowerBuffRing() { }
        public TowerBuffRing(Vector3 point, SkillConfig config, BattleWorld world, int towerIndex)
        {
            _point = point;
            _config = config;
            _world = world;
            _towerIndex = towerIndex;

            _setBuffTime = world.WorldTime;

            checkBuff(point, config, world, towerIndex, _setBuffTime);
            foreach (var item in config.BuffId)
            {
                // One coroutine per buff id, each waiting that buff's KeepTime; its closing
                // checkBuff call is what strips the buff once time is up.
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
                        if(TowerTypeHelper.AcceptableTowerBuff(tower.TowerType)) // 如果是能吃到buff的塔
                        {
                            Vector3 towerPoint = tower.transform.position;
                            // Example: DamageRange 3 gives a semimajor of 6 around the cast point,
                            // and the semiminor is 6 divided by EllipseCollider2D.W_H.
                            float semimajor = config.DamageRange * 2f;
                            float semiminor = semimajor / EllipseCollider2D.W_H;
                            if (VectorHelper.PointInEllipse(towerPoint, point, semimajor, semiminor)) isInRange = true;
                        }
                    }
                    if (isInRange)
                    {
                        // One effect per tower: the first in-range buff starts the load, and later
                        // buffs or passes skip it even while the load is pending. AddFromTower
                        // still runs on every pass.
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
                            // A null value means the load is pending. Removing the key makes
                            // addBuffEffect destroy the instance when it arrives.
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
            // Claims the slot before the await, so checkBuff passes during the load do not start a
            // second instantiate.
            _effect.Add(tower.TowerIndex, null);

            GameObject effect = await Addressables.InstantiateAsync("Battle/FX/Buff/" + prefab + ".prefab", tower.transform, false).Task;
            // Drops the instance if the tower left range during loading (key removed) or another
            // load already filled the slot.
            if (!_effect.ContainsKey(tower.TowerIndex) || _effect[tower.TowerIndex] != null)
            {
                GameObject.Destroy(effect);
                return;
            }

            List<GameObject> items = new();
            // The prefab needs at least two children: child 0 is the back layer and child 1 the
            // front layer handed to the tower.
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
            // Example: a cast at WorldTime 10 with KeepTime 5 waits until WorldTime reaches 15.
            // The following checkBuff then finds 15 < 15 false for that buff and takes the removal
            // branch on every tower.
            float endTime = world.WorldTime + delay;
            while (world.WorldTime < endTime) yield return null;
            checkBuff(_point, _config, _world, _towerIndex, _setBuffTime);
        }

        /// <summary>
        /// Clears effects and buffs on every tower whatever the range or time, then unsubscribes
        /// and stops the countdowns, skipping null handles.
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
