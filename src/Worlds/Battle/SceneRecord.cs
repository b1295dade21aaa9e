/*
 * Keeps per-battle tallies that live only in memory: hero deaths, the star result, skill casts per
 * skill, towers built per type and level, dispatch times, and a run counter named SKill_4005_Miss.
 * ScorePart owns one instance and writes to it as battle events arrive. The static rule check
 * ScoreMatch reads it back through the Get methods. Nothing here is saved, so every count starts
 * at zero with each new ScorePart.
 */
using System.Collections.Generic;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class SceneRecord
    {
        private int HeroDead;
        private int Star;
        public int Wave;
        public int SKill_4005_Miss;
        public void SetStar(int _star)
        {
            Star= _star;
        }

        public int GetStar()
        {
            return Star;
        }

        public void SetHeroDead()
        {
            HeroDead++;
        }

        public int GetHeroDead()
        {
            return HeroDead;
        }

        /// <summary>
        /// A missing key means zero casts, because TryGetValue in GetSkillCastCount leaves the out
        /// value at 0.
        /// </summary>
        private Dictionary<SkillNames, int> _skillCasts = new Dictionary<SkillNames, int>();
        /// <summary>
        /// Key x is the TowerType cast to int and y is the tower level; the value is how many times
        /// that pair was built.
        /// </summary>
        private Dictionary<Vector2Int, int> _buildTower = new Dictionary<Vector2Int, int>();
        /// <summary>
        /// Each entry is a time passed to Dispatch; duplicates are kept, so GetDispatchCount sees
        /// every call.
        /// </summary>
        private List<float> _dispatch = new List<float>();

        public int GetSkillCastCount(SkillNames skillId)
        {
            int _count = 0;
            _skillCasts.TryGetValue(skillId, out _count);
            return _count;
        }

        public void SkillCast(SkillNames skillId)
        {
            if (_skillCasts.ContainsKey(skillId))
            {
                _skillCasts[skillId] += 1;
            }
            else
            {
                _skillCasts.Add(skillId, 1);
            }
        }

        /// <summary>
        /// A wildcard type counts distinct (type, level) keys whose level is at least towerLevel,
        /// ignoring how often each was built. A concrete type sums build counts for that type at
        /// exactly towerLevel, or at any level when the level is the wildcard. With builds
        /// {(1,3):2, (2,4):1, (1,2):5}, ("*","3") gives 2, ("1","*") gives 7 and ("1","3") gives 2.
        /// </summary>
        public int GetBuildTowerCount(string towerType, string towerLevel)
        {
            int _count = 0;
            Dictionary<Vector2Int, int> _repeat = new Dictionary<Vector2Int, int>();
            foreach (KeyValuePair<Vector2Int, int> item in _buildTower)
            {
                if (towerType == ScorePart.ANYTHING)
                {
                    if (towerLevel != ScorePart.ANYTHING)
                    {
                        if (StringHelper.ToInt32(towerLevel) > item.Key.y)
                        {
                            continue;
                        }
                    }
                    if (!_repeat.ContainsKey(item.Key))
                    {
                        _repeat.Add(item.Key, 1);
                        _count++;
                    }
                }
                else
                {
                    if (StringHelper.ToInt32(towerType) == item.Key.x)
                    {
                        if (towerLevel != ScorePart.ANYTHING)
                        {
                            if (StringHelper.ToInt32(towerLevel) != item.Key.y)
                            {
                                continue;
                            }
                        }
                        _count += item.Value;
                    }
                }
            }
            return _count;
        }

        public void BuildTower(TowerType towerType, int towerLevel)
        {
            Vector2Int _item = new Vector2Int((int)towerType, towerLevel);

            if (_buildTower.ContainsKey(_item))
            {
                _buildTower[_item] += 1;
            }
            else
            {
                _buildTower.Add(_item, 1);
            }
        }

        /// <summary>
        /// Counts recorded times strictly below time, so a dispatch at exactly that time is left
        /// out.
        /// </summary>
        public int GetDispatchCount(float time)
        {
            int _count = 0;
            foreach (float _t in _dispatch)
            {
                if (_t < time)
                {
                    _count++;
                }
            }
            return _count;
        }

        public void Dispatch(float time)
        {
            _dispatch.Add(time);
        }

        /// <summary>
        /// A miss extends the run by one and any other call resets it to 0, so the field holds the
        /// current run of consecutive misses.
        /// </summary>
        public void SetSKill_4005_Miss(bool miss)
        {
            if(miss)
                SKill_4005_Miss++;
            else
                SKill_4005_Miss = 0;
        }
    }

}
