/*
 * Tower behaviour that clears the tower's top soldiers before building and later moves new ones
 * onto the terrain. Building kills each non-null top soldier with a TowerSell death, empties the
 * list, runs the base build and plays a sound. BuildingOver reparents each remaining top soldier
 * to the terrain and gives it a sorting BattleRenderHeight of RenderType.飞行英雄.
 */
using EVLARO.Core;
namespace Worlds.Battle
{
	public class ArtilleryTower4Behaviour : GeneralTowerBehaviour
    {
        public ArtilleryTower4Behaviour(TowerBase towerBase, BattleWorld world) : base(towerBase, world)
        {
        }

		public override void Building()
        {
            foreach (SoldierBase soldier in _towerbase.TopSoldiers)
            {
                if (soldier != null)
                {
                  soldier.OnDeath(_towerbase.TowerIndex, DeathType.TowerSell, SkillNames.None);
                }
            }
            // The list is emptied before base.Building runs, so any soldiers BuildingOver later
            // walks must have been added after this point.
            _towerbase.TopSoldiers.Clear();
            base.Building();
			MonoSingleton<AudioManagerSource>.I.PlayAsync( "SFX_TowerC_04");
		}

        public override void BuildingOver()
        {
            base.BuildingOver();
            foreach (SoldierBase soldierBase in _towerbase.TopSoldiers)
            {
                var trans = soldierBase.transform;
                trans.parent = _world.Terrain.transform;
                var renderHeight = soldierBase.gameObject.AddComponent<BattleRenderHeight>();
                renderHeight.EnableSort = true;
                renderHeight.RenderType = RenderType.飞行英雄;
            }
        }
    }
}
