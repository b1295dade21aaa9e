/*
 * Builds a tower whose setup runs once its Spine model has loaded. If bottom soldier types are
 * configured, it sets up its alert group from the first one, and it then creates its top soldiers.
 */
using UnityEngine;
namespace Worlds.Battle
{
    public class NPCTowerBehaviour : GeneralTowerBehaviour
    {
        public NPCTowerBehaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
        }
        public override void Building()
        {
            var towerConfig = _towerbase.Config;
            _towerbase.GroupAlear.Group = _towerbase.BottomSoldiers;
            _towerbase.LoadTowerSpine(() =>
            {
                // Towers without bottom soldier types skip the alert setup but still create their
                // top soldiers.
                if (towerConfig.BottomSoldiers != null)
                {
                    var soldierConfig = GlobalConfig.SoldierConfigs[towerConfig.BottomSoldiers[0]];
                    _towerbase.GroupAlear.ResetConfig(soldierConfig.AlertFactions, soldierConfig.AlertMovingState, towerConfig.GroupAlearRange);
                }
                createTopSoldiers();
            });
        }
    }
}
