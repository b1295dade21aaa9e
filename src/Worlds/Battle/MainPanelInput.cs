/*
 * Turns main HUD controls into world actions: build start, pause, the time-speed slider and the
 * night-raid guide button. Listeners are attached on enable and removed on disable, so the
 * controls do nothing while the part is disabled. The constructor finds the panel by name, so it
 * needs the "MainPanel" object to exist and be active.
 */
using EVLARO;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class MainPanelInput : IPartInput
    {
        private BattleWorld _world;
        private MainPanelComps _comps;

        private GameObject GuideNight;

        public MainPanelInput(BattleWorld world)
        {
            _world = world;

            _comps = GameObject.Find("MainPanel").GetComponent<MainPanelComps>();
        }


        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
        }


        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _comps.SoldierBuildStart.onClick.AddListener(onClickSoldierBuildStart);
            _comps.Pause.onClick.AddListener(onClickPause);
            _comps.TimeSpeed.onValueChanged.AddListener(onTimeSpeedChanged);
            _comps.GuideNight.onClick.AddListener(onClickGuideNight);
            // The guide button is shown only in NightRaid mode, and this is re-evaluated on every
            // enable.
            _comps.GuideNight.gameObject.SetActive(_world.SceneConfig.SceneMode == SceneMode.NightRaid);
        }


        private void removeListener()
        {
            _comps.SoldierBuildStart.onClick.RemoveListener(onClickSoldierBuildStart);
            _comps.Pause.onClick.RemoveListener(onClickPause);
            _comps.TimeSpeed.onValueChanged.RemoveListener(onTimeSpeedChanged);
            _comps.GuideNight.onClick.RemoveListener(onClickGuideNight);
        }

        private void onTimeSpeedChanged(float arg0)
        {
            // The slider value becomes the global Time.timeScale, so it affects all scaled time in
            // the game, not just this world.
            Time.timeScale = arg0;
        }

        private void onClickPause()
        {
            _world.Messenger.Broadcast(BattleWorldMsgID.Setting_ShowPanel, null);
        }

        private void onClickSoldierBuildStart()
        {
            // The payload is the button's world position. The button stays disabled until
            // MainPanelOutput's per-tick check sets interactable from CanDispatch.
            _world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, _comps.SoldierBuildStart.transform.position);
            _comps.SoldierBuildStart.interactable = false;
        }

        private void onClickGuideNight()
        {
            if (GuideNight == null)
            {
                // The cached reference limits the guide to one instance; WaitForCompletion blocks
                // until the prefab is loaded.
                GuideNight = Addressables.InstantiateAsync("GuidePanel/Guide_Night.prefab").WaitForCompletion();
            }
        }

        public void LogicUpdate()
        {
        }
    }
}
