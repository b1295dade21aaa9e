/*
 * Connects the help panel's three buttons: two open external web pages and one hides the panel
 * through its effect. The panel reference is looked up by name on the first OnEnable and then
 * cached. Each OnEnable and OnDisable pair adds and then removes the same click handlers.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    /// <summary>
    /// 输入器
    /// </summary>
    public class HelpPartInput : IPartInput
    {
        /// <summary> 归属世界 </summary>
        GameMapWorld _world;

        HelpPanelComps _comps;
        public HelpPartInput(GameMapWorld world)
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
                // Find returns only active objects, so this has to run before
                // HelpPartOutput.OnEnable deactivates the panel, which is why HelpPart enables
                // this side first.
                _comps = GameObject.Find("HelpPanel").GetComponent<HelpPanelComps>();
            }
            addListener();

        }

        public void OnDisable()
        {
            removeListener();
        }


        #region Custom


        private void addListener()
        {
            _comps.Close.onClick.AddListener(onClickClose);
            _comps.Url.onClick.AddListener(onClickURL);
            _comps.DiscordUrl.onClick.AddListener(onClickDiscordURL);
        }

        private void removeListener()
        {
            // Removing the exact delegates added above keeps repeated enable and disable cycles
            // from stacking duplicate click handlers.
            _comps.Close.onClick.RemoveListener(onClickClose);
            _comps.Url.onClick.RemoveListener(onClickURL);
            _comps.DiscordUrl.onClick.RemoveListener(onClickDiscordURL);

        }

        private void onClickURL()
        {
            Application.OpenURL("https://store.steampowered.com/app/YOUR_APP_ID/_/");
        }
        private void onClickDiscordURL()
        {
            Application.OpenURL("http://discord.gg/YOUR_INVITE_CODE");
        }

        private void onClickClose()
        {
            _comps.PanelEffect.Hide();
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
