/*
 * Shows one slot in the login record list, either a saved record or the empty create slot,
 * depending on whether Init gets a record. Its click methods only broadcast on the current world's
 * messenger. Delete sends PromptBox_ShowArchivePanel with the slot index instead of DestroyRecord,
 * join sends JoinRecord, and create sends CreateRecord.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle;
using Worlds.GameMap;

namespace Worlds.Login
{
    public class RecordItemComp : MonoBehaviour
    {
        public GameObject NewView;
        public GameObject RecordView;
        public Text Title;
        public Text T_Star;
        public Text T_Hero;
        public Text T_Steel;
        public Text T_Night;
        GameRecordData _gameRecordData;
        int _index;
        /// <summary>
        /// Looked up on each access; if the current world is not a LoginWorld, the cast yields null
        /// and every click method throws.
        /// </summary>
        private LoginWorld _world => WorldBase.Current as LoginWorld;

        public void OnClick_Destroy()
        {
           _world.Messenger.Broadcast(LoginWorldMsgID.PromptBox_ShowArchivePanel, _index);
        }

        public void OnClick_Join()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.JoinRecord,_index);
        }

        public void OnClick_Create()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.CreateRecord, null);
        }

        
        public void Init(GameRecordData gameRecordData,int index)
        {
            _index = index;
            // A null record shows NewView and hides RecordView; a record does the reverse.
            NewView.gameObject.SetActive(gameRecordData == null);
            RecordView.gameObject.SetActive(gameRecordData != null);
            if (gameRecordData != null)
            {
                // The title is the localized string from MultiLanguage.ToCL followed by index + 1,
                // so slot 0 shows 1.
                Title.text = $"{MultiLanguage.ToCL(40.ToString())}{index + 1}";
                // Star over the maximum from GetMaxStar across the battle scene configs, for
                // example 5/30.
                T_Star.text   = $"{gameRecordData.Star}/{gameRecordData.GetMaxStar(GlobalConfig.BattleSceneConfigs)}";
                T_Hero.text          = $"{gameRecordData.Hero}"                 ;
                T_Steel.text       = $"{gameRecordData.Steel}"                ;
                T_Night.text   = $"{gameRecordData.NightRaid}";
            }
        }
    }
}
