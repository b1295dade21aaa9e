/*
 * Drives one card in the guard selection panel. Init binds the card to a guard config and the map
 * world, loads the icon and cost, and runs StateSync. The Use and Used buttons then add or remove
 * the guard's ID in the world's MapData GuardId list, save all records, and broadcast
 * GuardPanel_Select so the panel refreshes every card. The current cart level's GuardCount caps
 * how many guards can be selected.
 */
using EVLARO.Core;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class GuardItemComp : MonoBehaviour
    {
        public Button View;
        public Button Use;

        public Button Used;

        public Text tCast;

        public GameObject gLock;
        public GameObject Bg;
        public Image Icon;


        GameMapWorld _world;
        GuardConfig _Config;

        /// <summary>
        /// Must run before any button is clicked, since the handlers and StateSync read _world and
        /// _Config.
        /// </summary>
        public void Init(GuardConfig config,GameMapWorld world)
        {
            _Config = config;
            _world = world;
            AddressablesHelper.SetSpritePath(Icon, $"ArtResources/Guard/Guard_{config.GuardId}.png");
            tCast.text = config.Cost.ToString();
            RestUI();
            StateSync();
        }

        private void RestUI()
        {

        }

        private void OnEnable()
        {
            View.onClick.AddListener(onView);
            Use.onClick.AddListener(onUse);
            Used.onClick.AddListener(onUsed);
        }

        private void OnDisable()
        {
            View.onClick.RemoveListener(onView);
            Use.onClick.RemoveListener(onUse);
            Used.onClick.RemoveListener(onUsed);
        }

        /// <summary>
        /// Shows Used for a selected guard, and Use, the lock and the background otherwise. A
        /// zero-cost guard has no lock, and its Use button sits where Used would be.
        /// </summary>
        public void StateSync()
        {
            if (_world.MapData.GuardId.Contains(_Config.GuardId))
            {
                Used.gameObject.SetActive(true);
                Use.gameObject.SetActive(false);
                gLock.gameObject.SetActive(false);
                Bg.gameObject.SetActive(false);
            }
            else
            {
                Used.gameObject.SetActive(false);
                Use.gameObject.SetActive(true);
                gLock.gameObject.SetActive(true);
                Bg.gameObject.SetActive(true);
            }
            if (_Config.Cost == 0)
            {
                gLock.gameObject.SetActive(false);
                Use.transform.localPosition = Used.transform.localPosition;
            }

            // starNum counts MapSceneDatas entries in Default mode, and the lock is hidden when
            // that count exceeds the guard's Cost. With 4 such entries a cost-3 guard unlocks,
            // while a cost-4 guard stays locked.
            var starNum = 0;
            for (int i = 0; i < _world.MapData.MapSceneDatas.Count; i++)
            {
                if (_world.MapData.MapSceneDatas[i].Mode == SceneMode.Default)
                {
                    starNum++;
                }
            }

            if (starNum > GlobalConfig.GuardConfigs[_Config.GuardId].Cost)
            {
                gLock.SetActive(false);
            }
        }

        private void onUpgrade()
        {
        }
        void onView()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.GuardPanel_View,_Config);
        }
        /// <summary>
        /// When the cap is reached, a localized tip is broadcast as GuardPanel_Tip, which
        /// GuardPartInput shows for two seconds.
        /// </summary>
        private bool CanCost()
        {
            if (_world.MapData.GuardId.Count < GlobalConfig.CartConfigs[_world.MapData.CartLevel].GuardCount)
            {
                return true;
            }
            else
            {
                _world.Messenger.Broadcast(GameMapWorldMsgID.GuardPanel_Tip, MultiLanguage.ToCL(((int)MultiSentence.ID_4025).ToString()));
                return false;
            }
        }
        /// <summary>
        /// The ID is added only while under the cap and only once; the save and the broadcast
        /// happen either way.
        /// </summary>
        void onUse()
        {
            if (CanCost() && !_world.MapData.GuardId.Contains(_Config.GuardId))
            {
                _world.MapData.GuardId.Add(_Config.GuardId);
            }
            if (_world.MapData.GuardSave == false)
            {
                _world.MapData.GuardSave = true;
            }
            GameRecordDatas.Save();
            _world.Messenger.Broadcast(GameMapWorldMsgID.GuardPanel_Select, _Config);
        }
        void onUsed()
        {
            if (_world.MapData.GuardId.Contains(_Config.GuardId))
            {
                _world.MapData.GuardId.Remove(_Config.GuardId);
            }
            if (_world.MapData.GuardSave == false)
            {
                _world.MapData.GuardSave = true;
            }
            GameRecordDatas.Save();
            _world.Messenger.Broadcast(GameMapWorldMsgID.GuardPanel_Select, _Config);
        }
    }
}
