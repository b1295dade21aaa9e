/*
 * Turns clicks on the login panel's buttons into messenger broadcasts and never opens a panel
 * itself, leaving that to whichever part handles each message. Six of the eight handlers also
 * broadcast UIMaskOpen; Login and Link do not. Setting, Quit and ProductionTeam first broadcast
 * OnBackKey when RecordList is active, which LoginPartOutput answers by toggling the list closed.
 * OnEnable also starts a coroutine that reveals the animated elements a frame later.
 */
using System;
using System.Collections;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.Events;
using Worlds.Battle;
using Worlds.GameMap;

namespace Worlds.Login
{
    public class LoginPartInput : IPartInput, IDisposable, IEnabled, ILogicUpdate
    {
        private LoginWorld     _world;
        private LoginPanelComps _panelComps;

        public LoginPartInput(LoginWorld world)
        {
            _world = world;
            // Finds the same LoginPanel object as LoginPartOutput, so both need it active when
            // constructed.
            _panelComps = GameObject.Find("LoginPanel").GetComponent<LoginPanelComps>();
        }

        public void Dispose()
        {
            _world = null;
            _panelComps = null;
        }

        public void OnEnable()
        {
            // The coroutine waits one frame before activating Animas and enabling the Animator;
            // nothing here stops it, so a disable within that frame still lets it run.
            CoroutineHelper.Start(Anima());
            addListener();
        }

        private IEnumerator Anima()
        {
            yield return null;
            foreach (var trans in _panelComps.Animas)
            {
                trans.gameObject.SetActive(true);
            }

            // GetComponent returns null if LoginPanel has no Animator, and setting enabled on null
            // then throws.
            _panelComps.GetComponent<Animator>().enabled = true;
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _panelComps.Login.onClick.AddListener(onClickLogin);
            _panelComps.Quit.onClick.AddListener(onClickQuit);
            _panelComps.Setting.onClick.AddListener(onClickSetting);
            _panelComps.ProductionTeam.onClick.AddListener(onClickProductionTeam);
            _panelComps.Version.onClick.AddListener(onClickVersion);
            _panelComps.btnQQ.onClick.AddListener(onClickQQ);
            _panelComps.btnWX.onClick.AddListener(onClickWeiXin);
            _panelComps.Link.onClick.AddListener(onClickLink);
        }

        private void removeListener()
        {
            _panelComps.Login.onClick.RemoveListener(onClickLogin);
            _panelComps.Quit.onClick.RemoveListener(onClickQuit);
            _panelComps.Setting.onClick.RemoveListener(onClickSetting);
            _panelComps.ProductionTeam.onClick.RemoveListener(onClickProductionTeam);
            _panelComps.Version.onClick.RemoveListener(onClickVersion);
            _panelComps.btnQQ.onClick.RemoveListener(onClickQQ);
            _panelComps.btnWX.onClick.RemoveListener(onClickWeiXin);
            _panelComps.Link.onClick.RemoveListener(onClickLink);
        }

        private void onClickLink()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.OpenHelpPanel,null);
        }
        private void onClickWeiXin()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.WeiXin_ShowPanel,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        private void onClickQQ()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.QQ_ShowPanel,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        private void onClickVersion()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.Version_ShowPanel,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        private void onClickSetting()
        {
            // When the record list is open, OnBackKey goes out first so the list and its
            // background are closed before the settings panel opens.
            if (_panelComps.RecordList.activeSelf)
            {
                _world.Messenger.Broadcast(LoginWorldMsgID.OnBackKey, null);
            }
            _world.Messenger.Broadcast(LoginWorldMsgID.Setting_ShowPanel,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);

        }

        private void onClickLogin()
        {
            // With RunEnv.UseSteam set and SteamManager not initialized, the click only logs and
            // returns, so OnClickLogin is never broadcast and the record list stays as it was;
            // without UseSteam the check is skipped.
            if (RunEnv.UseSteam)
            {
                if (!SteamManager.Initialized)
                {
                    Debug.Log("Steam 未初始化...");
                    return;
                }
            }

            // LoginPartOutput handles this by toggling the record list, so a second click closes
            // it again.
            _world.Messenger.Broadcast(LoginWorldMsgID.OnClickLogin,null);
        }

        private void onClickQuit()
        {
            // Same back-key step as onClickSetting, so the record list closes before the exit
            // prompt opens.
            if (_panelComps.RecordList.activeSelf)
            {
                _world.Messenger.Broadcast(LoginWorldMsgID.OnBackKey, null);
            }
            _world.Messenger.Broadcast(LoginWorldMsgID.PromptBox_ShowExitPanel,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        private void onClickProductionTeam()
        {
            if (_panelComps.RecordList.activeSelf)
            {
                _world.Messenger.Broadcast(LoginWorldMsgID.OnBackKey, null);
            }
            _world.Messenger.Broadcast(LoginWorldMsgID.ProductionTeam_ShowPanel,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        public void LogicUpdate()
        {
        }
    }
}
