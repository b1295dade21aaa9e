/*
 * Owns the login panel's input and output halves and forwards enable, disable and dispose to both.
 * It is also the part that changes saved record data: it creates, deletes and enters records,
 * saving after each change. LoginPartOutput handles the same CreateRecord and DestroyRecord
 * messages by reading Records, so its views are only right once these handlers, registered with
 * order argument 10, have already changed the list.
 */
using EVLARO.Play;
using Worlds.GameMap;


namespace Worlds.Login
{
    public class LoginPart : Part<LoginWorld>
    {
        private LoginPartInput _partInput;
        private LoginPartOutput _partOutput;

        public LoginPart(WorldBase worldBase) : base(worldBase)
        {
            _partOutput = new LoginPartOutput(_world);
            _partInput = new LoginPartInput(_world);
        }

        public override void Dispose()
        {
            _partInput.Dispose();
            _partOutput.Dispose();
        }

        public override void OnEnable()
        {
            _partInput.OnEnable();
            _partOutput.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            _partInput.OnDisable();
            _partOutput.OnDisable();
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(LoginWorldMsgID.CreateRecord, onCreateRecord, 10);
            _world.Messenger.Add(LoginWorldMsgID.JoinRecord, onJoinRecord);
            _world.Messenger.Add(LoginWorldMsgID.DestroyRecord, onDestroyRecord, 10);
        }


        private void removeListener()
        {
            _world.Messenger.Remove(LoginWorldMsgID.CreateRecord, onCreateRecord);
            _world.Messenger.Remove(LoginWorldMsgID.JoinRecord, onJoinRecord);
            _world.Messenger.Remove(LoginWorldMsgID.DestroyRecord, onDestroyRecord);
        }

        private void onDestroyRecord(object obj)
        {
            // The payload is unboxed to an int index into Records; a null or non-int payload
            // throws here, and an out-of-range index throws in RemoveAt.
            var index = (int) obj;
            GameRecordDatas.RecordDatas.Records.RemoveAt(index);
            GameRecordDatas.Save();
        }

        private void onJoinRecord(object obj)
        {
            var index = (int) obj;
            // The login world is torn down first, then the record index is passed as the only data
            // to GameMapWorld.Create.
            _world.Destroy();
            new GameMapWorld().Create(index);
        }

        private void onCreateRecord(object obj)
        {
            var recordData = new GameRecordData();
            recordData.MapSceneDatas = new();
            // A new record is seeded from the first battle scene config, so an empty
            // BattleSceneConfigs throws here; the zeros and SceneMode.Default go in as its
            // scene-over values.
            var battleSceneConfig = GlobalConfig.BattleSceneConfigs[0];
            recordData.SceneOver(battleSceneConfig.SceneID, 0, 0, 0, 0, 0, SceneMode.Default, 0, GlobalConfig.BattleSceneConfigs, GlobalConfig.GameMapGlobalConfigs);
            // Appended at the end, which is why LoginPartOutput joins index Count - 1 right after.
            GameRecordDatas.RecordDatas.Records.Add(recordData);
            GameRecordDatas.Save();
        }
    }
}
