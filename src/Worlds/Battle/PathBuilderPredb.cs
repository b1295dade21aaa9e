/*
 * A ScriptableObject asset, creatable from the Create menu, that maps skill names to prefabs and
 * also holds a range-detection prefab. The indexer searches the array in order and returns the
 * first entry with a matching ID, or null when none matches.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


namespace Worlds.Battle
{
    [CreateAssetMenu]
    public class SkillPrefabs : ScriptableObject
    {
        [SerializeField]
        SkillPrefab[] _skillPrefabs;
        public GameObject RangeDetect;
        public SkillPrefab this[SkillNames id]
        {
            get
            {
                return System.Array.Find(_skillPrefabs, s => s.ID == id);
            }
        }
    }
    [System.Serializable]
    public class SkillPrefab
    {
        public SkillNames ID;
        public GameObject Prefab;
    }
}
