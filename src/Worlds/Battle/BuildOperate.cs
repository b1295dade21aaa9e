/*
 * Build menu part. Preload loads the BuildOperateConfigs table and instantiates the panel before
 * it creates the output and input halves, and the indexers filter that table by origin tower type
 * and level.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using System.Threading.Tasks;
using Event = System.Action<int>;
using System;
using System.Linq;

namespace Worlds.Battle
{
    /// <summary>
    /// Build menu part. Its input and output only exist after Preload, which is why enable, disable
    /// and update use null checks.
    /// </summary>
    public class BuildOperate : Part<BattleWorld>
    {
        BuildOperateInput _partInput;
        BuildOperateOutput _partOutput;
        BuildOperateConfig[] _buildOperateConfigs;
        /// <summary>
        /// Returns a new array of configs that match both origin type and level, which is empty
        /// when none match. Before Preload the table is null and Array.FindAll throws.
        /// </summary>
        public BuildOperateConfig[] this[TowerType towerType, int level]
        {
            get
            {
                return Array.FindAll(_buildOperateConfigs,boc => towerType == boc.Origin_TowerType && level == boc.Origin_TowerLevel);
            }
        }
        public BuildOperateConfig[] this[TowerType towerType]
        {
            get
            {
                return Array.FindAll(_buildOperateConfigs, boc => towerType == boc.Origin_TowerType);
            }
        }

        public BuildOperate(WorldBase worldBase) : base(worldBase)
        {
        }

        /// <summary>
        /// Calls the halves without null checks, so this needs Preload to have completed.
        /// </summary>
        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
            _buildOperateConfigs = null;
        }

        public override void OnEnable()
        {
            base.OnEnable();

            _partInput?.OnEnable();
            _partOutput?.OnEnable();        

            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();

            _partInput?.OnDisable();
            _partOutput?.OnDisable();
            
            removeListener();
        }
        #region Listener
        private void addListener()
        {

        }

        private void removeListener()
        {
        }
        #endregion
        
        public async Task<GameObject> Preload() {
            var txt = await Addressables.LoadAssetAsync<TextAsset>("Worlds/Battle/BuildOperateConfigs").Task;
            _buildOperateConfigs = BuildOperateConfig.ToArray(txt.text);

            var task = Addressables.InstantiateAsync("Worlds/Battle/BuildOperate/Panel").Task;
            var panel = await task;
            // The name must be set and the panel active before BuildOperateInput is constructed,
            // because it finds the panel by this name.
            panel.name = "BuildOperatePanel";
            panel.GetComponent<Canvas>().worldCamera = Camera.main;
            panel.SetActive(true);
            _partOutput = new BuildOperateOutput(_world);
            _partInput = new BuildOperateInput(_world);
            // If the part was enabled before loading finished, OnEnable saw null halves, so they
            // are enabled here instead.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }
            // Awaiting the finished task again returns the same panel instance.
            return await task;
        }

        public override void LogicUpdate()
        {
            _partInput?.LogicUpdate();
            _partOutput?.LogicUpdate();
        }

    }
}
