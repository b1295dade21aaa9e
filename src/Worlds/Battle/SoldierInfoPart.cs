/*
 * Loads the soldier info panel asynchronously and passes enable, disable, update and dispose calls
 * on to the input and output objects it builds.
 */
using System;
using System.Threading.Tasks;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Worlds.Battle
{
    /// <summary>
    /// Part that owns the soldier info input and output. Both are created only in Preload, so
    /// Preload must finish before Dispose or LogicUpdate run.
    /// </summary>
    public class SoldierInfoPart : Part<BattleWorld>
    {
        private SoldierInfoPartInput _partInput;
        private SoldierInfoPartOutput _partOutput;

        public bool ShowDebugUI;


        public SoldierInfoPart(WorldBase worldBase) : base(worldBase)
        {
            // Only a negative scene order turns the debug UI on; otherwise it stays false.
            if (_world.SceneConfig.SceneOrder < 0)
            {
                ShowDebugUI = true;
            }
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();

            // The null-conditional calls let OnEnable and OnDisable run before Preload has built
            // the pair, and in that case these calls do nothing for them.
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

        private void addListener()
        {
        }

        private void removeListener()
        {
        }

        public override void LogicUpdate()
        {
            base.LogicUpdate();

            _partInput.LogicUpdate();
            _partOutput.LogicUpdate();
        }

        public async Task<GameObject> Preload()
        {
            var task = Addressables.InstantiateAsync("Worlds/Battle/SoldierInfoPart/SoldierInfoPartPanel").Task;

            var result = await task;
            // A fixed name replaces the clone name Unity gives instantiated objects.
            result.name = "SoldierInfoPartPanel";

            // The canvas renders through the main camera that exists when loading finishes.
            result.GetComponent<Canvas>().worldCamera = Camera.main;
            result.SetActive(true);

            // The input and output are built only once the panel is active in the scene.
            _partInput = new SoldierInfoPartInput(_world);
            _partOutput = new SoldierInfoPartOutput(_world);

            return result;
        }


    }
}
