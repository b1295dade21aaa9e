/*
 * Sync(true) shows HaveTower and anything else shows NoTower, so exactly one is active.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class TowerEffectSelect : MonoBehaviour
    {
        public GameObject HaveTower;
        public GameObject NoTower;

        public void Sync(bool IsTower)
        {
            HaveTower.gameObject.SetActive(IsTower);
            NoTower.gameObject.SetActive(!IsTower);
        }
    }
}
