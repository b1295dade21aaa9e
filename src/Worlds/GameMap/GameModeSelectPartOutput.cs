/*
 * Drives the visible state of the game-mode selection panel. It reacts to messenger broadcasts for
 * opening and closing the panel, switching the mode and switching the difficulty. It does not read
 * UI input itself; the matching input part sends those messages and this class redraws the panel
 * from the map data and the battle scene configs. While the panel is open it also listens for the
 * back key so that the key closes the panel. The panel is found by scene object name once, and it
 * is hidden on every OnEnable until an open message arrives.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle;

namespace Worlds.GameMap
{
    public class GameModeSelectPartOutput : IPartOutput
    {
        GameMapWorld _world;

        GameModeSelectPanelComps _comps;
        public GameModeSelectPartOutput(GameMapWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            if (_comps == null)
            {
                _comps = GameObject.Find("GameModeSelectPartPanel").GetComponent<GameModeSelectPanelComps>();
                // Each item component under the panel is initialised once with the shared
                // components object, at the same moment the lookup is cached.
                GameModeSelectItemComp[] itemComps = _comps.gameObject.GetComponentsInChildren<GameModeSelectItemComp>();
                foreach (GameModeSelectItemComp comp  in itemComps)
                {
                    comp.Init(_comps);
                }
            }
            // The panel starts hidden on every enable, not only the first one.
            _comps.gameObject.SetActive(false);
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_ClosePanel, onClosePanel);
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_OpenPanel, onOpenPanel);
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_SwitchMode, onSwitchMode);
            _world.Messenger.Add(GameMapWorldMsgID.GameModeSelect_SwitchDiffiuclty, onSwitchDiffiuclty);
        }

        void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_ClosePanel, onClosePanel);
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_OpenPanel, onOpenPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_SwitchMode, onSwitchMode);
            _world.Messenger.Remove(GameMapWorldMsgID.GameModeSelect_SwitchDiffiuclty, onSwitchDiffiuclty);
        }

        /// <summary>
        /// Shows exactly one of the children named "0", "1" and "2" under the difficulty button,
        /// the one that matches the current MapData.Difficulty.
        /// </summary>
        void onSwitchDiffiuclty(object obj)
        {
            int newDif = _world.MapData.Difficulty;
            _comps.Default.Diffiuclty.transform.Find("0").gameObject.SetActive(newDif == 0);
            _comps.Default.Diffiuclty.transform.Find("1").gameObject.SetActive(newDif == 1);
            _comps.Default.Diffiuclty.transform.Find("2").gameObject.SetActive(newDif == 2);
        }

        /// <summary>
        /// The message payload is ignored. The scene to draw is read from GameModeSelectPart's
        /// CurrentSceneConfig, and Loop scenes leave the panel unchanged.
        /// </summary>
        void onSwitchMode(object obj)
        {
            BattleSceneConfig config = _world.Part<GameModeSelectPart>().CurrentSceneConfig;
            if (config.SceneMode != SceneMode.Loop)
            {
                resetDefalutModePanel(config);
            }
        }

        /// <summary>
        /// Redraws the mode panel for one scene config. First come the difficulty marker, name,
        /// icon, details and star count, which apply to every order. For non-negative orders it
        /// then draws the per-mode markers, the restriction lines, and the saved difficulty of the
        /// mode in use. DiffiucltyRecord is hidden first and shown again only when the matching
        /// record has HP above 0.
        /// </summary>
        void resetDefalutModePanel(BattleSceneConfig config)
        {
            int newDif = _world.MapData.Difficulty;
            _comps.Default.Diffiuclty.transform.Find("0").gameObject.SetActive(newDif == 0);
            _comps.Default.Diffiuclty.transform.Find("1").gameObject.SetActive(newDif == 1);
            _comps.Default.Diffiuclty.transform.Find("2").gameObject.SetActive(newDif == 2);
            _comps.Default.Name.text = config.Name.ToCL();
            _comps.Default.Name.GetComponent<LanguageContentParentSize>()?.OnLanguageChanged();
            // The icon is loaded by building an Addressables path from the config's Icon value.
            AddressablesHelper.SetSpritePath(_comps.Default.Icon, "Worlds/Battle/Battles/sprite/" + config.Icon + ".png");
            _comps.Default.Details.text = config.Details.ToCL();
            _comps.Default.DiffiucltyRecord.gameObject.SetActive(false);
            int order = config.SceneOrder;
            int defaultSceneID = System.Array.Find(GlobalConfig.BattleSceneConfigs, bsc => { return bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Default; }).SceneID;
            MapSceneData defaultSceneData = _world.MapData.MapSceneDatas.Find(msd => { return msd.SceneID == defaultSceneID; });
            int starLevel;
            if (defaultSceneData != null)
            {
                starLevel = GameRecordData.GetStar(GlobalConfig.BattleSceneConfigs, defaultSceneData);
                // Stars come from the default-mode record. For example, starLevel 2 shows
                // ModeScore children 0 and 1 and hides child 2. Without a record these three
                // children keep whatever state they had before.
                _comps.Default.ModeScore.GetChild(0).gameObject.SetActive(starLevel > 0);
                _comps.Default.ModeScore.GetChild(1).gameObject.SetActive(starLevel > 1);
                _comps.Default.ModeScore.GetChild(2).gameObject.SetActive(starLevel > 2);
            }
       
            // Negative orders stop here, so the mode markers and restriction texts below are not
            // updated for them.
            if (order < 0)
            {
                return;
            }

            BattleSceneConfig heroSceneConfig = System.Array.Find(GlobalConfig.BattleSceneConfigs, bsc => { return bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Hero; });
            BattleSceneConfig steelSceneConfig = System.Array.Find(GlobalConfig.BattleSceneConfigs, bsc => { return bsc.SceneOrder == order && bsc.SceneMode == SceneMode.Steel; });
            BattleSceneConfig nightRaidConfig = System.Array.Find(GlobalConfig.BattleSceneConfigs, bsc => { return bsc.SceneOrder == order && bsc.SceneMode == SceneMode.NightRaid; });
            // The lambda returns false when the config is missing, so Find yields null instead of
            // matching a scene ID.
            MapSceneData heroSceneData = _world.MapData.MapSceneDatas.Find(msd => { return heroSceneConfig != null && msd.SceneID == heroSceneConfig.SceneID; });
            // ModeScore children 3, 4 and 5 mark Hero, Steel and NightRaid as cleared: there is a
            // record with HP above 0 and the mode is enabled. ModeScoreBG children 3 to 5 only
            // need the config to exist and be enabled.
            _comps.Default.ModeScore.GetChild(3).gameObject.SetActive(heroSceneData != null && heroSceneData.HP > 0 && heroSceneConfig.Enable);
            _comps.Default.ModeScoreBG.GetChild(3).gameObject.SetActive(heroSceneConfig != null && heroSceneConfig.Enable);

            MapSceneData steelSceneData = _world.MapData.MapSceneDatas.Find(msd => { return steelSceneConfig != null && msd.SceneID == steelSceneConfig.SceneID; });
            _comps.Default.ModeScore.GetChild(4).gameObject.SetActive(steelSceneData != null && steelSceneData.HP > 0 && steelSceneConfig.Enable);
            _comps.Default.ModeScoreBG.GetChild(4).gameObject.SetActive(steelSceneConfig != null && steelSceneConfig.Enable);

            MapSceneData nightRaidSceneData = _world.MapData.MapSceneDatas.Find(msd => { return nightRaidConfig != null && msd.SceneID == nightRaidConfig.SceneID; });
            _comps.Default.ModeScore.GetChild(5).gameObject.SetActive(nightRaidSceneData != null && nightRaidSceneData.HP > 0 && nightRaidConfig.Enable);
            _comps.Default.ModeScoreBG.GetChild(5).gameObject.SetActive(nightRaidConfig != null && nightRaidConfig.Enable);

            _comps.Default.DisableLv_Hero.SetActive(config.SceneMode != SceneMode.Default);
            _comps.Default.DisableTowers.SetActive(config.SceneMode == SceneMode.Steel || config.SceneMode == SceneMode.NightRaid);
            _comps.Default.DisableHero.text = config.DisableHero ? 36.ToCL() : 234.ToCL();
            // Support levels of 5 or more show language entry 14 instead of the number; a level of
            // 3 yields entry 37 followed by ":3".
            string supLv = config.SupportSkillLevel >= 5 ? 14.ToCL() : config.SupportSkillLevel.ToString();
            _comps.Default.DisableLv.text = 37.ToCL() + ":" + supLv;
            // Tower IDs 1 to 4 map to DisableTowers children 4 to 7. For example, DisableTowers
            // {2} shows only child 5, and a null array hides all four.
            for (int i = 0; i < 4; i++)
            {
                bool ts = false;
                if (config.DisableTowers != null)
                {
                    ts = System.Array.Exists(config.DisableTowers, t_t => t_t == (i + 1));
                }
                _comps.Default.DisableTowers.transform.GetChild(i + 4).gameObject.SetActive(ts);
            }

            string mode = GameRecordData.GetSceneModeName(config.SceneMode).ToCL();
            // In each case, the DiffiucltyRecord child whose index equals the Diffiuclty stored in
            // that mode's record is the only one shown. The record is displayed only if its HP is
            // above 0.
            switch (config.SceneMode)
            {
                case SceneMode.Default:
                    _comps.Default.Mode.text = mode;
                    if (defaultSceneData != null)
                    {
                        _comps.Default.DiffiucltyRecord.gameObject.SetActive(defaultSceneData.HP > 0);
                        for (int i = 0; i < _comps.Default.DiffiucltyRecord.childCount; i++)
                        {
                            _comps.Default.DiffiucltyRecord.GetChild(i).gameObject.SetActive(i == defaultSceneData.Diffiuclty);
                        }
                    }
                    break;
                case SceneMode.Hero:
                    _comps.Default.Mode.text = mode;
                    if (heroSceneData != null)
                    {
                        _comps.Default.DiffiucltyRecord.gameObject.SetActive(heroSceneData.HP > 0);
                        for (int i = 0; i < _comps.Default.DiffiucltyRecord.childCount; i++)
                        {
                            _comps.Default.DiffiucltyRecord.GetChild(i).gameObject.SetActive(i == heroSceneData.Diffiuclty);
                        }
                    }
                    break;
                case SceneMode.Steel:
                    _comps.Default.Mode.text = mode;
                    if (steelSceneData != null)
                    {
                        _comps.Default.DiffiucltyRecord.gameObject.SetActive(steelSceneData.HP > 0);
                        for (int i = 0; i < _comps.Default.DiffiucltyRecord.childCount; i++)
                        {
                            _comps.Default.DiffiucltyRecord.GetChild(i).gameObject.SetActive(i == steelSceneData.Diffiuclty);
                        }
                    }
                    break;
                case SceneMode.NightRaid:
                    _comps.Default.Mode.text = mode;
                    if (nightRaidSceneData != null)
                    {
                        _comps.Default.DiffiucltyRecord.gameObject.SetActive(nightRaidSceneData.HP > 0);
                        for (int i = 0; i < _comps.Default.DiffiucltyRecord.childCount; i++)
                        {
                            _comps.Default.DiffiucltyRecord.GetChild(i).gameObject.SetActive(i == nightRaidSceneData.Diffiuclty);
                        }
                    }
                    break;
            }
            // The layout is refreshed after the Mode text changes, just as Name is refreshed after
            // its text is set.
            _comps.Default.Mode.GetComponent<LanguageContentParentSize>()?.OnLanguageChanged();
        }

        void onOpenPanel(object obj)
        {
            _comps.PanelEffect.Show();
            int order = (int)obj;
            BattleSceneConfig config = System.Array.Find(GlobalConfig.BattleSceneConfigs, (BattleSceneConfig c) => { return c.SceneOrder == order; });
            _comps.Default.Panel.gameObject.SetActive(config.SceneMode != SceneMode.Loop);
            // Sets the Default toggle on when the panel opens, so that mode is the one selected.
            _comps.Default.Default.isOn = true;

            // The back-key handler is added only while the panel is open and is removed again in
            // onClosePanel; 10 is passed as the extra argument to Add.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 10);
        }

        void onBackKey(object obj)
        {
            // Abort is called on the back-key message before the panel is closed.
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onClosePanel(null);
        }

        void onClosePanel(object obj)
        {
            _comps.PanelEffect.Hide();
            // Removing the back-key handler here means the back key no longer routes to this panel
            // once it is closed, whether it closed by the button or by the key.
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey,onBackKey);
        }

        public void LogicUpdate()
        {
            
        }
    }
}
