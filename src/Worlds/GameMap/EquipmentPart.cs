/*
 * A game map part that owns the equipment panel. The constructor starts loading the panel prefab
 * through Addressables. Once it is instantiated and named, the input and output handlers are
 * created, and they are enabled if the part is already enabled. Until loading finishes both
 * handlers are null, so every lifecycle call uses the ?. operator. equipFlag and currWareType are
 * static and shared by all instances.
 */
using System;
using UnityEngine;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine.AddressableAssets;
using Random = UnityEngine.Random;

namespace Worlds.GameMap
{
    public class EquipmentPart : Part<GameMapWorld>
    {
        /// <summary>
        /// Holds an EquipState value; 0b11 is 3, which is View.
        /// </summary>
        public static int equipFlag = 0b11;

        /// <summary>
        /// What a click on a ready slot does, as stored in equipFlag.
        /// </summary>
        public enum EquipState
        {
            Equip = 1, // 装备
            UnLoad = 2, // 移除
            View = 3, // 查看
        }
        EquipmentPartInput _partInput;
        EquipmentPartOutput _partOutput;
        public static WaresType currWareType;

        public EquipmentPart(WorldBase worldBase) : base(worldBase)
        {
            loadPanel();
        }

        public override void Dispose()
        {
            _partInput?.Dispose();
            _partOutput?.Dispose();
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

        private void addListener()
        {

        }

        private void removeListener()
        {
        }

        private async void loadPanel()
        {
            GameObject obj = await Addressables.InstantiateAsync("Worlds/GameMap/EquipmentPart/Panel").Task;
            // The name must be set before the handlers are built, because EquipmentPartInput finds
            // the panel by this name in its constructor.
            obj.name = "EquipmentPartPanel";
            _partInput = new EquipmentPartInput(_world);
            _partOutput = new EquipmentPartOutput(_world);
            // Covers the case where OnEnable ran while loading was still pending and the handlers
            // did not exist yet.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }
        }
    }
}
