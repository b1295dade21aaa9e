/*
 * Battle-world part that spawns soldiers by hand onto a chosen offensive path. Preload
 * instantiates the panel prefab through Addressables and fills SoldierList with every
 * Offensive-faction soldier key. It then builds the output and input halves, which both find the
 * panel by name. The input half sets the path through OnClickPathItem and asks for spawns through
 * OnClickSoldierItem. That call builds a SoldierBase on the terrain at the path's start point and
 * broadcasts Soldier_Create. LogicUpdate forwards to the input half and calls SkillAllMonster on
 * DataManager when the 4 key is pressed.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
	public class ManualSoldierBuildPart : Part<BattleWorld>
    {
        private ManualSoldierBuildPartInput _partInput;
        private ManualSoldierBuildPartOutput _partOutput;

		/// <summary>
		/// Keys of soldier configs whose Faction is Offensive, filled by Preload; the input half
		/// binds one list item per entry.
		/// </summary>
		public List<string> SoldierList { get; private set; } = new List<string>();
        /// <summary>
        /// Last path clicked in the panel; it stays 0 until a path item is clicked, so earlier
        /// spawns use path 0.
        /// </summary>
        public int PathID { get; private set; }
        public ManualSoldierBuildPart(WorldBase worldBase) : base(worldBase)
        {
        }
        public override void Dispose()
        {
            this._partInput.Dispose();
            this._partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // The halves stay null until Preload has finished, so enabling before then only
            // enables the base part.
            this._partInput?.OnEnable();
            this._partOutput?.OnEnable();
            this.addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            this._partInput.OnDisable();
            this._partOutput.OnDisable();
            this.removeListener();
        }

        private void addListener()
        {
        }
        private void removeListener()
        {
        }

        public override void LogicUpdate()
        {
            base.LogicUpdate();
            this._partInput?.LogicUpdate();
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                _world.Part<DataManager>().SkillAllMonster();
            }
        }

        public async Task<GameObject> Preload()
        {
            var task = Addressables.InstantiateAsync("Worlds/Battle/ManualSoldierBuildPart/ManualSoldierBuildPartPanel",
                parent: null,
                instantiateInWorldSpace: false, trackHandle: true).Task;
            var panel = await task;
            // Both halves look the panel up with GameObject.Find by this exact name, so it must be
            // set before they are constructed.
            panel.name = "ManualSoldierBuildPartPanel";
            var canvas = panel.GetComponent<Canvas>();
            canvas.worldCamera = Camera.main;
            panel.SetActive(true);

            // SoldierList is filled before the input half exists, because the input half's
            // OnEnable binds list items from it.
            this.getConfig();




            this._partOutput = new ManualSoldierBuildPartOutput(this._world);
            this._partInput = new ManualSoldierBuildPartInput(this._world);
            return await task;
        }

        /// <summary>
        /// Adds the key of each config whose Faction is Offensive, appending to whatever
        /// SoldierList already holds.
        /// </summary>
        private void getConfig()
        {
            foreach (var kv in GlobalConfig.SoldierConfigs)
            {
                if (kv.Value.Faction == Faction.Offensive)
                {
                    this.SoldierList.Add(kv.Key);
                }
            }
        }

        public void OnClickPathItem(int pathID)
        {
            PathID = pathID;
        }

        internal void OnClickSoldierItem( SoldierConfig soldierConfig)
        {
            this.createSoldier(PathID,soldierConfig);
        }

        /// <summary>
        /// Path, path index, road ID and start position all come from SoldierBuilderManager indexed
        /// by pathID, so pathID must be valid for Paths and PathStartPoints. The config is applied
        /// before Soldier_Create is broadcast, so listeners receive a configured soldier.
        /// </summary>
        private void createSoldier(int pathID, SoldierConfig soldierConfig)
        {
            SoldierBuilderManager builder = this._world.Part<SoldierBuilderManager>();
            SoldierBase soldier = SoldierBase.Create(this._world.Terrain.transform);
            soldier.TerrainPath = builder.Paths[pathID];
            soldier.PathID = pathID;
            soldier.RoadID = builder.GetRoadID(pathID);
            soldier.LocalPos = builder.PathStartPoints[pathID];
            soldier.ResetConfig(soldierConfig, true);

            _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Create, soldier);

        }
    }
}
