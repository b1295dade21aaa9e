/*
 * Acts as the defending side's goal. When an offensive soldier enters this trigger in a battle
 * world, the soldier is announced through the world messenger and killed with the ToEnd death
 * type, and a sound is played. In NightRaid mode, or outside a battle world, it does nothing.
 */
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class DefensiveCore : MonoBehaviour
    {
        void Awake()
        {
            gameObject.layer = Layers.Terrain;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            var world = EVLARO.Play.WorldBase.Current as BattleWorld;
            if (world == null)
                return;
            if (world.SceneConfig.SceneMode == SceneMode.NightRaid)
                return;

            SoldierBase soldierBase = other.GetComponent<SoldierBase>();
            if (soldierBase != null && soldierBase.Faction == Faction.Offensive)
            {
                // The broadcast comes before OnDeath, so listeners receive the soldier before its
                // death is processed.
                world.Messenger.Broadcast<SoldierBase>(BattleWorldMsgID.SoldierEnterDefensiveCore, soldierBase);
                soldierBase.OnDeath(0, DeathType.ToEnd, SkillNames.None, 0);
                MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_15");
            }
        }
    }
}
