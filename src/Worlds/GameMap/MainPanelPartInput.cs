/*
 * Turns main panel button clicks into world messenger broadcasts. Handlers are attached in
 * OnEnable and detached in OnDisable using the same method groups. Most panel buttons send their
 * open message followed by MainUIMaskOpen. Help sends only its own message. Camp plays an opening
 * animation first and broadcasts after a configured delay.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections;
using UnityEngine;

namespace Worlds.GameMap
{
    public class MainPanelPartInput : IPartInput
    {
        GameMapWorld _world;
        MainPanelComps _comps;
        public MainPanelPartInput(GameMapWorld world)
        {
            _world = world;
            // Works only after MainPanelPart has instantiated the prefab and named it "MainPanel".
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
            _comps.Hero.onClick.AddListener(onClickHero);
            _comps.Equip.onClick.AddListener(onClickEquipt);
            _comps.Setting.onClick.AddListener(onClickSetting);
            _comps.Book.onClick.AddListener(onClickBook);
            _comps.Score.onClick.AddListener(onClickScore);
            _comps.Help.onClick.AddListener(onClickHelp);
            _comps.Camp.onClick.AddListener(onClickCamp);

        }
        /// <summary>
        /// RemoveListener needs the same method groups passed to AddListener, so these lists must
        /// match.
        /// </summary>
        private void removeListener()
        {
            _comps.Hero.onClick.RemoveListener(onClickHero);
            _comps.Equip.onClick.RemoveListener(onClickEquipt);
            _comps.Setting.onClick.RemoveListener(onClickSetting);
            _comps.Book.onClick.RemoveListener(onClickBook);
            _comps.Score.onClick.RemoveListener(onClickScore);
            _comps.Help.onClick.RemoveListener(onClickHelp);
            _comps.Camp.onClick.RemoveListener(onClickCamp);
        }

        private void onClickScore()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.Score_OpenPanel);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskOpen);
        }

        private void onClickEquipt()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.OpenEquipPanel);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskOpen);
        }

        private void onClickSetting()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.OpenSettingPanel);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskOpen);
        }

        private void onClickBook()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.OpenBookPanel);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskOpen);

        }

        private void onClickHero()
        {
            // HeroHallPanelPartOutput.onOpenHeroPanel reads this argument as GameRecordData.
            _world.Messenger.Broadcast(GameMapWorldMsgID.OpenHeroPanel, _world.MapData);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskOpen);
        }
        private void onClickHelp()
        {
            // Help, unlike the other buttons, does not open the main UI mask.
            _world.Messenger.Broadcast(GameMapWorldMsgID.OpenHelpPanel);
        }


        private void onClickCamp()
        {
            // MainPanelPartOutput.onCloseMainUIMask plays "KaiChang_End" and deactivates this
            // object again after the same configured delay.
            _comps.CampAnimator.gameObject.SetActive(true);
            _comps.CampAnimator.Play("KaiChang_Star");
            CoroutineHelper.Start(showCamp());
        }

        private IEnumerator showCamp()
        {
            // WaitForSeconds counts scaled time, so the open message waits CampAnimatorTime
            // seconds of game time.
            yield return new WaitForSeconds(GlobalConfig.GameMapGlobalConfigs[GameMapGlobalConfigKey.CampAnimatorTime].Val_F);
            _world.Messenger.Broadcast(GameMapWorldMsgID.OpenCampPanel);
            _world.Messenger.Broadcast(GameMapWorldMsgID.MainUIMaskOpen);
        }

        public void LogicUpdate()
        {
        }
        
    }
}
