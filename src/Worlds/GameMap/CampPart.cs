/*
 * A camp-screen part that owns an input half and an output half and passes Dispose, OnEnable and
 * OnDisable on to both. Proload must finish before the halves are enabled, because they find the
 * panel by its name. OnLightChanged is raised by the output half whenever day or night is
 * switched.
 */
using EVLARO.Play;
using UnityEngine;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;
using System;

namespace Worlds.GameMap
{
    public class CampPart : Part<GameMapWorld>
    {
        private CampPartInput _partInput;
        private CampPartOutput _partOutput;
        public static Action OnLightChanged;

        public CampPart(WorldBase worldBase) : base(worldBase)
        {
            _partInput = new CampPartInput(this._world);
            _partOutput = new CampPartOutput(this._world);
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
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
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
        }

        private void addListener()
        {
        }

        private void removeListener()
        {
        }

        public async Task<GameObject> Proload()
        {
            var obj = await Addressables.InstantiateAsync("Worlds/GameMap/CampPart/CampPanel", null).Task;
            // Dropping the "(Clone)" suffix lets GameObject.Find("CampPanel") in CampPartInput and
            // CampPartOutput locate the panel.
            obj.name = "CampPanel";
            return obj;
        }
        
        public static bool GetCampDayOrNight()
        {
            var world = EVLARO.Play.WorldBase.Current as GameMapWorld;
            // CampPartOutput writes y = -1 for night and y = 1 for day, so true means night.
            return world.MapData.CampMapOrLight.y < 0;
        }
    }
}
