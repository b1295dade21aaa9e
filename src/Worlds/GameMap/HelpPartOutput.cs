/*
 * Shows the help panel when the world broadcasts OpenHelpPanel and hides it on the next back key.
 * Opening registers a one-shot OnBackKey handler. On that key, the handler aborts the OnBackKey
 * message, hides the panel and unregisters itself, so each open arms it again.
 */
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    /// <summary>
    /// 输出器
    /// </summary>
    public class HelpPartOutput : IPartOutput
    {
        /// <summary> 归属世界 </summary>
        GameMapWorld _world;

        HelpPanelComps _comps;
        public HelpPartOutput(GameMapWorld world)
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
                _comps = GameObject.Find("HelpPanel").GetComponent<HelpPanelComps>();
            }
            
            // Runs on every enable, so the panel starts hidden even if it was showing when the
            // part was last disabled.
            _comps.gameObject.SetActive(false);
            addListener();

        }

        public void OnDisable()
        {
            removeListener();
        }


        #region Custom


        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.OpenHelpPanel,onOpenHelpPanel);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.OpenHelpPanel, onOpenHelpPanel);
        }

        private void onOpenHelpPanel(object obj)
        {
            _comps.PanelEffect.Show();
            // Registered here rather than in addListener, so back-key presses reach this handler
            // only after the panel has been opened.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey,onBackKey,10);
        }
        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            _comps.PanelEffect.Hide();
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);
        }

        #endregion
        #region 逻辑更新


        /// <summary>
        /// 逻辑更新
        /// </summary>
        public void LogicUpdate()
        {
        }
        #endregion
    }
}
