/*
 * Owns the difficulty panel's input and output halves, forwards lifecycle calls to them, and
 * persists the chosen difficulty. A DiffiucltySelect message carrying an int is written into the
 * current record and saved at once. Proload instantiates the panel under the name both halves look
 * up, so it must complete before OnEnable.
 */
using System.Threading.Tasks;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
namespace Worlds.GameMap
{
    public class DiffiucltySelectPart : Part<GameMapWorld>
    {
        DiffiucltySelectPartInput _partInput;
        DiffiucltySelectPartOutput _partOutput;
        public DiffiucltySelectPart(WorldBase worldBase) : base(worldBase)
        {
            _partInput = new DiffiucltySelectPartInput(_world);
            _partOutput = new DiffiucltySelectPartOutput(_world);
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

        void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.DiffiucltySelect,onDiffiucltySelect);
        }

        void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.DiffiucltySelect,onDiffiucltySelect);
        }

        /// <summary>
        /// The payload must be a boxed int, which the input half sends as 0, 1 or 2. It is stored
        /// on the record at _world.RecordDataIndex, and GameRecordDatas.Save runs on every
        /// selection.
        /// </summary>
        void onDiffiucltySelect(object obj) {
            var type = (int)obj;
            GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex].Difficulty = type;
            GameRecordDatas.Save();
        }

        public async Task<GameObject> Proload()
        {
            var go = await Addressables.InstantiateAsync("Worlds/GameMap/DiffiucltySelectPart/DiffiucltySelectPartPanel").Task;
            // Renamed so that it drops Unity's "(Clone)" suffix and matches the GameObject.Find
            // name used by both halves.
            go.name = "DiffiucltySelectPartPanel";
            return go;
        }
    }
}
