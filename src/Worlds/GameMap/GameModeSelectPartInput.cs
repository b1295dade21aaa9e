/*
 * Drives the game-mode selection panel from player input: it wires the panel's buttons and mode
 * toggles to handlers that turn each click into a broadcast on the world messenger. It also
 * prepares the toggles when the panel is opened. The panel components are looked up by scene
 * object name on the first OnEnable and reused after that. OnEnable and OnDisable add and remove
 * the same set of listeners, so the two calls must alternate. Dispose clears the world reference,
 * so it has to come after the last OnDisable, because removeListener still reads _world.Messenger.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle;

namespace Worlds.GameMap
{
    public class GameModeSelectPartInput : IPartInput
    {
        GameMapWorld _world;

        GameModeSelectPanelComps _comps;
        /// <summary>
        /// Scale for a mode toggle that is not selected; the selected toggle is set to Vector3.one
        /// in SwitchTogleScale.
        /// </summary>
        Vector3 nullSelect = new Vector3(.8f, .8f, .8f);
        public GameModeSelectPartInput(GameMapWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            if(_comps == null)
            {
                // The lookup runs only once and is then cached, so the panel object must be
                // present in the scene the first time the part is enabled.
                _comps = GameObject.Find("GameModeSelectPartPanel").GetComponent<GameModeSelectPanelComps>();
            }
           
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        void addListener()
        {
            _comps.Default.Join.onClick.AddListener(onClickJoin);
            _comps.Default.Diffiuclty.onClick.AddListener(onClickDiffiuclty);
            _comps.Close.onClick.AddListener(onClickClose);   
            _comps.Default.Default.onValueChanged.AddListener(onValueChangedDefault);
            _comps.Default.Hero.onValueChanged.AddListener(onValueChangedHero);
            _comps.Default.Steel.onValueChanged.AddListener(onValueChangedSteel);
            _comps.Default.NightRaid.onValueChanged.AddListener(onValueChangedNightRaid);
            // The panel is opened by a message rather than a button, and the message carries the
            // scene order as a boxed int.
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_OpenPanel, onOpenPanel);
        }

        void removeListener()
        {
            _comps.Default.Join.onClick.RemoveListener(onClickJoin);
            _comps.Default.Diffiuclty.onClick.RemoveListener(onClickDiffiuclty);
            _comps.Close.onClick.RemoveListener(onClickClose);
            _comps.Default.Default.onValueChanged.RemoveListener(onValueChangedDefault);
            _comps.Default.Hero.onValueChanged.RemoveListener(onValueChangedHero);
            _comps.Default.Steel.onValueChanged.RemoveListener(onValueChangedSteel);
            _comps.Default.NightRaid.onValueChanged.RemoveListener(onValueChangedNightRaid);
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_OpenPanel, onOpenPanel);
        }

        /// <summary>
        /// Runs when the panel opens for a scene order. It finds the first config with that order,
        /// and the mode toolbar is shown only if that config is not a Loop scene. The Hero, Steel
        /// and NightRaid toggles unlock only when a config for that mode exists and the
        /// Default-mode record has more than 2 stars. For example, 3 stars with a Steel config
        /// makes Steel interactable, while 2 stars leaves every extra mode locked.
        /// </summary>
        void onOpenPanel(object obj)
        {
            int order = (int)obj;
            BattleSceneConfig config = System.Array.Find(GlobalConfig.BattleSceneConfigs, (BattleSceneConfig c)=> { return c.SceneOrder == order; });
            _comps.Default.Panel.gameObject.SetActive(config.SceneMode != SceneMode.Loop);
            if(config.SceneMode != SceneMode.Loop)
            {
                int defaultSceneID = System.Array.Find(GlobalConfig.BattleSceneConfigs, bsc => { return bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Default; }).SceneID;
                MapSceneData defaultSceneData = _world.MapData.MapSceneDatas.Find(msd => { return msd.SceneID == defaultSceneID; });
                // Stays 0 when there is no saved record for the default scene, which keeps all
                // extra modes locked.
                int starLevel = 0;
                if (defaultSceneData != null)
                {
                    starLevel = GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, defaultSceneData);
                }

                BattleSceneConfig heroSceneConfig = System.Array.Find(GlobalConfig.BattleSceneConfigs, bsc => { return bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Hero; });
                BattleSceneConfig steelSceneConfig = System.Array.Find(GlobalConfig.BattleSceneConfigs, bsc => { return bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Steel; });
                BattleSceneConfig nightRaidConfig = System.Array.Find(GlobalConfig.BattleSceneConfigs, bsc => { return bsc.SceneOrder == order && bsc.SceneMode == SceneMode.NightRaid; });
                _comps.Default.Hero.interactable = (heroSceneConfig != null) && starLevel > 2;
                _comps.Default.Steel.interactable = (steelSceneConfig != null) && starLevel > 2;
                _comps.Default.NightRaid.interactable = (nightRaidConfig != null) && starLevel > 2;
                // Fires the Default toggle's event directly without setting isOn. This runs
                // onValueChangedDefault, which broadcasts the Default mode and rescales the
                // toggles.
                _comps.Default.Default.onValueChanged.Invoke(true);

                // Visibility is separate from interactability. A mode whose config exists but has
                // Enable false stays hidden even after it unlocks.
                _comps.Default.Hero.gameObject.SetActive(heroSceneConfig != null && heroSceneConfig.Enable);
                _comps.Default.Steel.gameObject.SetActive(steelSceneConfig != null && steelSceneConfig.Enable);
                _comps.Default.NightRaid.gameObject.SetActive(nightRaidConfig != null && nightRaidConfig.Enable);
 
                // The nested child at (0,1) of each toggle is shown only while that toggle can be
                // pressed.
                _comps.Default.Hero.transform.GetChild(0).GetChild(1).gameObject.SetActive(_comps.Default.Hero.interactable);
                _comps.Default.Steel.transform.GetChild(0).GetChild(1).gameObject.SetActive(_comps.Default.Steel.interactable);
                _comps.Default.NightRaid.transform.GetChild(0).GetChild(1).gameObject.SetActive(_comps.Default.NightRaid.interactable);
                
                // Negative scene orders unlock NightRaid regardless of the star level computed
                // above.
                if(order < 0)
                {
                    _comps.Default.NightRaid.interactable = true;
                    _comps.Default.NightRaid.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
                }
            }
        }

        void onClickClose()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_ClosePanel, null);
        }

        /// <summary>
        /// Each toggle handler acts only when its toggle turns on. When one toggle is switched off
        /// for another, only the new selection broadcasts its SceneMode.
        /// </summary>
        void onValueChangedSteel(bool arg0)
        {
            if (arg0)
            { 
                _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_SwitchMode, SceneMode.Steel);
                SwitchTogleScale();
            }
        }

        void onValueChangedHero(bool arg0)
        {
            if (arg0)
            {      
                _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_SwitchMode, SceneMode.Hero);
                SwitchTogleScale();
            }
        }

        void onValueChangedDefault(bool arg0)
        {
            if(arg0)
            {           
                _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_SwitchMode, SceneMode.Default);
                SwitchTogleScale();
            }
        }

        void onValueChangedNightRaid(bool arg0)
        {
            if (arg0)
            {         
                _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_SwitchMode, SceneMode.NightRaid);
                SwitchTogleScale();
            }
        }


        /// <summary>
        /// Cycles the stored difficulty 0→1→2→0 through modulo 3; for example, 2 becomes (2+1)%3 =
        /// 0. The tip text uses language entry difficulty+7, so difficulty 1 reads entry 8. The
        /// record is saved before the broadcast, so listeners see the new value.
        /// </summary>
        void onClickDiffiuclty()
        {
            _world.MapData.Difficulty = (_world.MapData.Difficulty + 1) % 3;
            _comps.Default.DifTip_Text.text = 5.ToCL() + "：" + (_world.MapData.Difficulty + 7).GetLanguageText();
            GameRecordDatas.Save();
            _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_SwitchDiffiuclty, null);
        }

        void onClickJoin()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_Join, null);
        }

        public void LogicUpdate()
        {
           
        }

        /// <summary>
        /// Shows the selection by scale: each toggle that is on gets full size and every other
        /// toggle gets nullSelect.
        /// </summary>
        void SwitchTogleScale()
        {
            if (_comps.Default.Default.isOn)
            {
                _comps.Default.Default.transform.localScale = Vector3.one;
            }
            else
            {
                _comps.Default.Default.transform.localScale = nullSelect;
            }

            if (_comps.Default.Hero.isOn)
            {
                _comps.Default.Hero.transform.localScale = Vector3.one;
            }
            else
            {
                _comps.Default.Hero.transform.localScale = nullSelect;
            }

            if (_comps.Default.Steel.isOn)
            {
                _comps.Default.Steel.transform.localScale = Vector3.one;
            }
            else
            {
                _comps.Default.Steel.transform.localScale = nullSelect;
            }

            if (_comps.Default.NightRaid.isOn)
            {
                _comps.Default.NightRaid.transform.localScale = Vector3.one;
            }
            else
            {
                _comps.Default.NightRaid.transform.localScale = nullSelect;
            }
        }
    }
}
