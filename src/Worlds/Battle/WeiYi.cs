/*
 * A soldier skill that keeps a buff on the nearest tower within the soldier's alert range. The
 * alert component's tower enter and exit callbacks maintain a list of towers that can accept tower
 * buffs. A once-per-second loop sorts that list by distance and moves the buff to the closest
 * tower. Applying the buff gives the configured buffs to the tower's top soldiers and loads a
 * visual effect asynchronously, with _effect keyed by tower index recording which towers hold the
 * effect. Removing it destroys the effect and strips the buffs, and disabling the component stops
 * the loop and clears the current tower's buff.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    /// <summary>
    ///  012 派系兵种之-微裔人形-武装部落
    /// </summary>
    public class WeiYi : SkillComp
    {
        /// <summary>
        /// Towers currently in range, added and removed by the alert callbacks. A tower that enters
        /// twice appears in the list twice.
        /// </summary>
        List<TowerBase> towers = new List<TowerBase>();
        /// <summary>
        /// Keeps the FindNearTower loop running; OnDisable sets it to false.
        /// </summary>
        bool isStart = true;
        TowerBase currTower;
        /// <summary>
        /// Maps tower index to that tower's effect objects. A null value marks an effect that is
        /// still loading.
        /// </summary>
        Dictionary<int, List<GameObject>> _effect = new Dictionary<int, List<GameObject>>();

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AutoRun = false;
            Data.AttackType = SkillAttackType.Summon;
            Data.Factions = new List<Faction>() { this._body.Faction };
        }

        public override void OnAlertComponentInit()
        {
            if (alertComponent == null)
            {
                return;
            }
            alertComponent.AlertTower = true;
            alertComponent.OnTowerEnter = OnEnter;
            alertComponent.OnTowerExit = OnExit;

            isStart = true;
            // The loop runs on CoroutineHelper, so it stops only when isStart becomes false.
            EVLARO.Core.CoroutineHelper.Start(FindNearTower());
        }

        private void OnEnter(TowerBase tower)
        {
            if (tower == null) return;
            if (!TowerTypeHelper.AcceptableTowerBuff(tower.TowerType)) return;

            towers.Add(tower);
        }

        private void OnExit(TowerBase tower)
        {
            if (tower == null) return;
            if (!TowerTypeHelper.AcceptableTowerBuff(tower.TowerType)) return;

            towers.Remove(tower);
            // The buff is removed only when the current tower has no entries left in the list.
            if (tower == currTower && !towers.Contains(tower))
            {
                RemoveBuff(tower);
                currTower = null;
            }
        }

        private void OnDisable()
        {
            isStart = false;
            if (currTower != null)
                RemoveBuff(currTower);
        }

        IEnumerator FindNearTower()
        {
            while (isStart)
            {
                if (towers.Count > 0)
                {
                    towers.Sort((TowerBase l, TowerBase r) =>
                    {
                        // Distances are truncated to whole units before subtracting, so towers 2.3
                        // and 2.9 away compare as equal.
                        return (int)(transform.position - l.transform.position).magnitude - (int)(transform.position - r.transform.position).magnitude;
                    });
                    foreach (var tower in towers)
                    {
                        if (TowerTypeHelper.AcceptableTowerBuff(tower.TowerType))
                        {
                            if (currTower != null && tower != currTower)
                            {
                                RemoveBuff(currTower);
                            }
                            // AddBuff does nothing for a tower that already has an _effect entry,
                            // so picking the same tower every second does not stack buffs.
                            AddBuff(tower);
                            currTower = tower;
                            break;
                        }
                        else
                        {
                            if (currTower != null)
                            {
                                RemoveBuff(currTower);
                            }
                        }
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }

        private async void addBuffEffect(TowerBase tower, BoneNode node, string prefab)
        {
            // The null placeholder is added before the await so that repeated AddBuff calls see
            // the entry and do not start a second load. Add would throw on a duplicate index.
            _effect.Add(tower.TowerIndex, null);
            var sculpture = await Addressables.InstantiateAsync("Battle/FX/Buff/" + prefab + ".prefab", tower.transform).Task;
            // If RemoveBuff dropped the entry, or another load filled it, while this load was
            // running, the new instance is destroyed.
            if (!_effect.TryGetValue(tower.TowerIndex, out var pending) || pending != null)
            {
                Destroy(sculpture);
                return;
            }
            List<GameObject> effects = new List<GameObject>();
            // The loaded prefab needs at least two children, which are passed to the tower as its
            // buff effects.
            var eff1 = sculpture.transform.GetChild(0).gameObject;
            var eff2 = sculpture.transform.GetChild(1).gameObject;
            effects.Add(sculpture);
            effects.Add(eff1);
            effects.Add(eff2);
            _effect[tower.TowerIndex] = effects;
            tower.AddBuffEffect(node, eff1, eff2);
        }

        private void AddBuff(TowerBase tower)
        {
            bool hasEntry = _effect.ContainsKey(tower.TowerIndex);
            foreach (var id in SkillConfig.BuffId)
            {
                var buffConfig = GlobalConfig.BuffIds[id];

                if (!hasEntry)
                {
                    // With several buff IDs, the first ID creates the placeholder, so later IDs
                    // skip the load but still add their buffs.
                    if (!_effect.ContainsKey(tower.TowerIndex))
                        addBuffEffect(tower, buffConfig.Node, buffConfig.TowerPrefab);

                    foreach (var mTSoldier in tower.TopSoldiers)
                    {
                        mTSoldier.buffManager.AddFromSoldier(_body, SkillConfig.ID, id);
                    }
                }
            }
        }

        private void RemoveBuff(TowerBase tower)
        {
            foreach (var id in SkillConfig.BuffId)
            {
                var buffConfig = GlobalConfig.BuffIds[id];

                if (_effect.ContainsKey(tower.TowerIndex))
                {
                    // A null entry means the effect is still loading. Removing the entry makes
                    // addBuffEffect discard the instance when it arrives.
                    if (_effect[tower.TowerIndex] != null)
                        foreach (var eff in _effect[tower.TowerIndex])
                            Destroy(eff);

                    _effect.Remove(tower.TowerIndex);
                }

                // Buffs are removed from the top soldiers for every ID, even when the tower had no
                // effect entry.
                foreach (var mTSoldier in tower.TopSoldiers)
                {
                    mTSoldier.buffManager.Remove(id);
                }
            }
        }
    }
}
