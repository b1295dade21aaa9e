/*
 * Gives a skill's buffs, for a limited time, only to the tower whose index was passed in, without
 * range or tower-type checks. The buff goes to that tower's top soldiers, and the tower shows an
 * effect prefab. checkBuff runs at construction, on each BuildOperate_BuildingOver message and
 * when each buff's countdown ends. Once a buff's KeepTime has passed, that buff is stripped from
 * every tower and any effect removed. Dispose clears effects and buffs on all towers, unsubscribes
 * and stops the countdowns.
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
    /// 郭靖，圆环光效队塔增益（转动）的特殊技能，圆环只对自己这座塔有效
    /// </summary>
    public class TowerBuffRing_Jingjie : IActiveSkill, IDisposable
    {
        /// <summary>
        /// Start time of the cast; a buff ends at this value plus its KeepTime, regardless of
        /// re-runs.
        /// </summary>
        private readonly float _setBuffTime;
        Vector3 _point;
        SkillConfig _config;
        BattleWorld _world;
        int _towerIndex;
        /// <summary>
        /// Tower index to effect instance and its two children; a null list under a present key
        /// marks a load in progress.
        /// </summary>
        Dictionary<int, List<GameObject>> _effect = new();
        List<Coroutine> _allDowncount = new();

        private TowerBuffRing_Jingjie() { }
        public TowerBuffRing_Jingjie(Vector3 point, SkillConfig config, BattleWorld world, int towerIndex)
        {
            _point = point;
            _config = config;
            _world = world;
            _towerIndex = towerIndex;

            _setBuffTime = world.WorldTime;

            checkBuff(point, config, world, towerIndex, _setBuffTime);
            foreach (var item in config.BuffId)
            {
                // One countdown per buff id; its final checkBuff call removes that buff once
                // KeepTime has passed.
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
                    if (world.WorldTime < buffOver)  // 如果buff还没结束
                    {
                        // While the buff is active, towers other than the caster are left
                        // untouched, neither buffed nor cleared.
                        if (tower.TowerIndex == towerIndex)  // 如果是释放buff的那座塔
                        {
                            // The effect is loaded once; AddFromTower runs on every pass, so
                            // soldiers present after a building finishes also get the buff.
                            if (!_effect.ContainsKey(tower.TowerIndex))
                            {
                                addBuffEffect(tower, buff.Node, buff.TowerPrefab);
                            }
                            foreach (var soldier in tower.TopSoldiers)
                            {
                                soldier.buffManager.AddFromTower(tower, config.ID, buffIndex);
                            }
                        }
                    }
                    else  // 如果buff已结束
                    {
                        // After expiry this branch runs for every tower, removing the caster's
                        // effect and the buff from each tower's top soldiers.
                        if (_effect.ContainsKey(tower.TowerIndex))
                        {
                            // A null list means the prefab is still loading; removing the key
                            // makes addBuffEffect destroy it on arrival.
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
            // Reserves the slot before the await so repeated checkBuff passes do not load a second
            // effect.
            _effect.Add(tower.TowerIndex, null);

            GameObject effect = await Addressables.InstantiateAsync("Battle/FX/Buff/" + prefab + ".prefab", tower.transform, false).Task;
            // Discards the instance when the buff ended during loading or another load already
            // filled the slot.
            if (!_effect.ContainsKey(tower.TowerIndex) || _effect[tower.TowerIndex] != null)
            {
                GameObject.Destroy(effect);
                return;
            }

            List<GameObject> items = new();
            // Child 0 becomes the back layer and child 1 the front layer, so the prefab needs
            // both.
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
            // Example: cast at WorldTime 5 with KeepTime 10 waits until WorldTime reaches 15, and
            // checkBuff then strips the buff.
            float endTime = world.WorldTime + delay;
            while (world.WorldTime < endTime) yield return null;
            checkBuff(_point, _config, _world, _towerIndex, _setBuffTime);
        }

        /// <summary>
        /// Clears effects and buffs on every tower, unsubscribes and stops countdowns that have
        /// handles.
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
