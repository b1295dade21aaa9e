/*
 * Shows and hides the credits panel on ProductionTeam_ShowPanel and ProductionTeam_HidePanel.
 * Showing opens the UI mask and registers an OnBackKey handler with order argument 10. Hiding,
 * from either the back button or the back key, removes that handler and closes the mask.
 */
using System;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;



namespace Worlds.Login
{
    public class ProductionTeamOutput : IPartOutput, IDisposable, IEnabled, ILogicUpdate
    {
        private LoginWorld _world;
        private ProductionTeamPanelComps _comps;
        public ProductionTeamOutput(LoginWorld world)
        {
            _world = world;
            _comps = GameObject.Find("ProductionTeamPanel").GetComponent<ProductionTeamPanelComps>();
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
            _world.Messenger.Add(LoginWorldMsgID.ProductionTeam_ShowPanel, onShowPanel);
            _world.Messenger.Add(LoginWorldMsgID.ProductionTeam_HidePanel, onHidePanel);
        }
        
        
        private void removeListener()
        {
            _world.Messenger.Remove(LoginWorldMsgID.ProductionTeam_ShowPanel, onShowPanel);
            _world.Messenger.Remove(LoginWorldMsgID.ProductionTeam_HidePanel, onHidePanel);
        }

        private void onHidePanel(object obj)
        {
            _comps.Panel.SetActive(false);
            _world.Messenger.Remove(LoginWorldMsgID.OnBackKey, onBackKey);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskClose,null);
        }

        private void onShowPanel(object obj)
        {
            _comps.Panel.SetActive(true);
            // Same order argument as the QQ and WeiXin panels, above the record list's 9.
            _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 10);
            _world.Messenger.Broadcast(LoginWorldMsgID.UIMaskOpen,null);
        }

        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(LoginWorldMsgID.OnBackKey);
            // Calls the hide path directly instead of broadcasting ProductionTeam_HidePanel, so
            // only this object reacts.
            onHidePanel(null);
        }

        public void LogicUpdate()
        {
        }
    }
}
