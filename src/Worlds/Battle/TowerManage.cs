/*
 * Battle-world part that runs the terrain's tower slots: InitTowers gives each slot its world and
 * its config by type and level, LogicUpdate forwards ticks to every slot after the input and
 * output helpers, and enabling or disabling the part switches the slots' pointer raycasts. Configs
 * are found through the indexer over GlobalConfig.TowerConfigs. TowerTypeHelper groups tower types
 * into the fixed sets that TowerBase tests against.
 */
using BehaviorDesigner.Runtime;
using EVLARO;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle.Bullet;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class TowerManage : EVLARO.Play.Part<BattleWorld>
    {
        /// <summary>
        /// 输入处理，主要是接受玩家操作
        /// 数据处理，将输入转换世界可通知改变的类对象。
        /// </summary>
        private TowerManageInput _partInput;
        /// <summary>
        /// 输出处理，整个部件玩家可见可听事物。
        /// </summary>
        private TowerManageOutput _partOutput;
        /// <summary>
        /// The output helper is built before the input helper; both keep the same world reference
        /// until Dispose clears it.
        /// </summary>
        public TowerManage(EVLARO.Play.WorldBase worldBase) : base(worldBase)
        {
            _partOutput = new TowerManageOutput(_world);
            _partInput = new TowerManageInput(_world);
        }
        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }
        /// <summary>
        /// Enabling the part makes every tower a raycast target, so towers take clicks only while
        /// the part is enabled; OnDisable turns that off again.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            _partInput.OnEnable();
            _partOutput.OnEnable();
            addListener();
            enableRaycast();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
            disableRaycast();
        }
        private void addListener()
        {
        }
        private void removeListener()
        {
        }
        /// <summary>
        /// Helpers update first, then each tower in TowerBases order, which forwards to its
        /// behaviour.
        /// </summary>
        public override void LogicUpdate()
        {
            _partInput.LogicUpdate();
            _partOutput.LogicUpdate();
            foreach (var item in _world.Terrain.TowerBases)
            {
                item.LogicUpdate();
            }
        }
        private void enableRaycast()
        {
            foreach (var item in _world.Terrain.TowerBases)
            {
                item.raycastTarget = true;
            }
        }
        private void disableRaycast()
        {
            foreach (var item in _world.Terrain.TowerBases)
            {
                item.raycastTarget = false;
            }
        }
        /// <summary>
        /// Each tower's current TowerType and TowerLevel select its config; a tower whose pair has
        /// no config gets null from the indexer.
        /// </summary>
        public void InitTowers()
        {
            foreach (var tower in _world.Terrain.TowerBases)
            {
                // Set here because ResetConfig needs _world and Awake leaves it null when no
                // battle world was current.
                tower._world = _world;
                var key = this[tower.TowerType, tower.TowerLevel];
                // 深拷贝
                tower.InitialConfig = JsonUtility.FromJson<TowerConfig>(JsonUtility.ToJson(key));
                // ResetConfig receives the shared entry from GlobalConfig.TowerConfigs, not the
                // copy, so Config refers to that entry.
                tower.ResetConfig(key, tower.TowerLevel);
            }
        }
        /// <summary>
        /// Returns the first config matching both type and level, or null when none does.
        /// </summary>
        public TowerConfig this[TowerType towerType, int level]
        {
            get
            {
                return System.Array.Find(GlobalConfig.TowerConfigs, tc => { return tc.TowerType == towerType && tc.Level == level; });
            }
        }
        /// <summary>
        /// Initializes the terrain's cart component, logging an error instead when the scene has
        /// none.
        /// </summary>
        public void InitCart()
        {
            if (_world.Terrain.CartBases != null)
            {
                _world.Terrain.CartBases.Init();
            }
            else
            {
                Debug.LogError("未在场景中配置马车");
            }
        }
        private void resetTowerCountPowerBuff()
        {

        }
    }
    public class TowerManageInput : EVLARO.Play.IPartInput
    {
        BattleWorld _world;
        public TowerManageInput(BattleWorld world)
        {
            _world = world;
        }
        public void Dispose()
        {
            _world = null;
        }
        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }
        private void addListener()
        {

        }
        private void removeListener()
        {

        }
        public void LogicUpdate()
        {

        }
    }
    public class TowerManageOutput : EVLARO.Play.IPartOutput
    {
        BattleWorld _world;
        public TowerManageOutput(BattleWorld world)
        {
            _world = world;
        }
        public void Dispose()
        {
            _world = null;
        }
        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }
        private void addListener()
        {

        }
        private void removeListener()
        {

        }

        public void LogicUpdate()
        {

        }
    }
    /// <summary>
    /// Fixed sets of tower types; a type outside a set returns false.
    /// </summary>
    public static class TowerTypeHelper
    {
        /// <summary>
        /// TowerBase uses this to decide whether BaseImage is shown and whether the outline asset
        /// is chosen by Landform; beyond the four base types it includes Ruins and Base.
        /// </summary>
        public static bool LandformSkin(TowerType TowerType)
        {
            return
               TowerType == TowerType.Archer ||
               TowerType == TowerType.Caster ||
               TowerType == TowerType.Barracks ||
               TowerType == TowerType.Artillery ||
               TowerType == TowerType.Ruins ||
               TowerType == TowerType.Base;
        }
        /// <summary>
        /// Extension method, callable as type.BaseTower(), true only for Archer, Caster, Barracks
        /// and Artillery.
        /// </summary>
        public static bool BaseTower(this TowerType TowerType)
        {
            return
               TowerType == TowerType.Archer ||
               TowerType == TowerType.Caster ||
               TowerType == TowerType.Barracks ||
               TowerType == TowerType.Artillery;
        }
        /// <summary>
        /// The four base types plus QFDY and LiangGe.
        /// </summary>
        public static bool NormalInfoTower(TowerType TowerType)
        {
            return TowerType == TowerType.Archer || TowerType == TowerType.Caster || TowerType == TowerType.Barracks || TowerType == TowerType.Artillery || TowerType == TowerType.QFDY || TowerType == TowerType.LiangGe;
        }
        /// <summary>
        /// The base types without Barracks.
        /// </summary>
        public static bool AcceptableTowerBuff(TowerType TowerType)
        {
            return TowerType == TowerType.Archer || TowerType == TowerType.Caster || TowerType == TowerType.Artillery;
        }
        /// <summary>
        /// TowerBase.GetTowerInfo reports MovingRange instead of attack range for these types.
        /// </summary>
        public static bool GroupMoveTower(TowerType TowerType)
        {
            switch (TowerType)
            {
                case TowerType.Barracks:
                case TowerType.DragonInn:
                case TowerType.ShuiBing:
                    return true;
            }
            return false;
        }
    }
}
