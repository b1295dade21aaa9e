/*
 * Paged tutorial panel that pauses the battle while enabled. OnEnable broadcasts GamePause, hooks
 * the back key and shows the current tip. Next steps through Tips, while Skip, Close and the back
 * key jump the index to Tips.Length so that Complate turns true. OnDisable removes the hook and
 * broadcasts GameUnpause.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class Guide_Panel : MonoBehaviour
    {
        public GameObject[] Tips;
        public Button Skip;
        public Button Next;
        public Button Close;
        
        private int _tipIndex = 0;
        private BattleWorld _world;

        /// <summary>
        /// True once the index has moved past the last tip; an empty Tips array makes it true from
        /// the start.
        /// </summary>
        public bool Complate => _tipIndex == Tips.Length;

        private void OnEnable()
        {
            _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            _world.Messenger.Broadcast(BattleWorldMsgID.GamePause);
            _world.Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey, 10);
            resetUI();
        }
        private void OnDisable()
        {
            _world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onClickBackKey);
            _world?.Messenger.Broadcast(BattleWorldMsgID.GameUnpause);
        }

        private void onClickBackKey(object obj)
        {
            _world.Messenger.Abort(BattleWorldMsgID.OnBackKey);
            OnClickClose();
        }

        private void resetUI()
        {
            var len = Tips.Length;
            if (_tipIndex == len)
            {
                return;
            }
            // With three tips, index 0 or 1 shows Skip and Next, and index 2 shows only Close.
            Skip.gameObject.SetActive(_tipIndex < len - 1);
            Next.gameObject.SetActive(_tipIndex < len - 1);
            Close.gameObject.SetActive(_tipIndex == len - 1);

            for (int i = 0; i < len; i++)
            {
                Tips[i].SetActive(i == _tipIndex);
            }
        }

        public void OnClickSkip()
        {
            _tipIndex = Tips.Length;
        }

        public void OnClickNext()
        {
            _tipIndex++;
            resetUI();
        }

        public void OnClickClose()
        {
            _tipIndex = Tips.Length;
        }

        public void DeleteGameobje()
        {
            // Unity defers Destroy to the end of the frame, so the record update below still runs;
            // it clears GuideNight and saves only when the flag was set.
            Destroy(gameObject);
            var data = Worlds.GameMap.GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex];
            if (data.GuideNight)
            {
                data.GuideNight = false;
                Worlds.GameMap.GameRecordDatas.Save();
            }
        }
    }
}
