/*
 * Part that owns the score panel's input and output halves and forwards Dispose, OnEnable and
 * OnDisable to both. Proload instantiates the panel prefab by address and renames it to the name
 * both halves pass to GameObject.Find. It then loads and parses the score config text into
 * SocreConfigs, which ScorePartOutput reads to build its pages and list. Proload therefore has to
 * finish before the halves are enabled and before the panel is opened.
 */
using EVLARO.Play;
using System;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    public class ScorePart : Part<GameMapWorld>
    {
        public ScoreConfig[] SocreConfigs { get; private set; }

        private ScorePartInput _partInput;
        private ScorePartOutput _partOutput;

        public ScorePart(WorldBase worldBase) : base(worldBase)
        {
            _partInput = new(_world);
            _partOutput = new(_world);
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
        public async Task<UnityEngine.GameObject> Proload()
        {
            var instance = await Addressables.InstantiateAsync("Worlds/GameMap/ScorePart/ScorePartPanel", trackHandle: true).Task;
            // Instantiated objects get a "(Clone)" suffix, so the name is reset to match the
            // lookups in ScorePartInput and ScorePartOutput.
            instance.name = "ScorePartPanel";

            var textAsset = await Addressables.LoadAssetAsync<UnityEngine.TextAsset>("Worlds/GameMap/ScorePart/ScoreConfigs").Task;
            // The configs are replaced wholesale on each Proload; page counts and list contents
            // are derived from this array's length.
            SocreConfigs = ScoreConfig.ToArray(textAsset.text);

            return instance;
        }
    }
}
