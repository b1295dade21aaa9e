/*
 * Handles the settings panel's controls. It fills the language dropdown from MultiLanguage and the
 * resolution dropdown from GlobalConfig.ResolutionConfigs, keeping only sizes that fit the
 * monitor. A language is applied as soon as it is picked, while the chosen resolution and
 * full-screen state are applied when the panel closes. The panel closes through the Finish button
 * or the back key, and both broadcast Setting_HidePanel. This class and SettingPartOutput both
 * listen for that message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EVLARO.Core;
using System.Runtime.InteropServices;
using EVLARO.Play;


namespace Worlds.Login
{
    public class SettingPartInput : IPartInput
    {
        private LoginWorld _world;

        private SettingPanelComps _comps;

        /// <summary>
        /// Win32 GetSystemMetrics reports the primary monitor size, with index 0 giving the width
        /// and index 1 the height.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics", SetLastError = true)]
        static extern int GetSystemMetrics(int nIndex);       // Win32获取分辨率 API
        static int SM_CXSCREEN = 0;                 // Win32获取分辨率 键值
        static int SM_CYSCREEN = 1;
        static int SM_CYCAPTION = 4;
        static int SM_CXFULLSCREEN = 16;
        static int SM_CYFULLSCREEN = 17;

        /// <summary>
        /// Filled in initResolutionComp with only the configs shown in the dropdown, in dropdown
        /// order, so a dropdown index selects the matching config.
        /// </summary>
        List<ResolutionConfig> _resolutions = new List<ResolutionConfig>();

        public SettingPartInput(LoginWorld world)
        {
            _world = world;
            _comps = GameObject.Find("SettingPartPanel").GetComponent<SettingPanelComps>();
            initLanguageComp();
            initResolutionComp();
        }

        public void Dispose()
        {
            _world = null;
        }

        #region 对象池

        public void OnEnable()
        {
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }
        #endregion

        private void addListener()
        {
            _comps.Finish.onClick.AddListener(onClickFinish);
            _comps.Language.onValueChanged.AddListener(onLanguageChanged);

            _world.Messenger.Add(LoginWorldMsgID.Setting_ShowPanel, onShowPanel);
            _world.Messenger.Add(LoginWorldMsgID.Setting_HidePanel, onClosePanel);
        }

        private void removeListener()
        {
            _comps.Finish.onClick.RemoveListener(onClickFinish);
            _comps.Language.onValueChanged.RemoveListener(onLanguageChanged);

            _world.Messenger.Remove(LoginWorldMsgID.Setting_ShowPanel, onShowPanel);
            _world.Messenger.Remove(LoginWorldMsgID.Setting_HidePanel, onClosePanel);
        }

        private void onShowPanel(object obj)
        {
            _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 10);
        }

        private void onClosePanel(object obj)
        {
            // The dropdown value indexes _resolutions because both lists were built in the same
            // loop. This relies on at least one resolution having passed the size filter.
            ResolutionConfig resolutionConfig = _resolutions[_comps.Resolution.value];
            // The resolution is applied only here, on close, and not when the dropdown value
            // changes.
            Screen.SetResolution(resolutionConfig.Width, resolutionConfig.Height, _comps.FullScreen.isOn);
            _world.Messenger.Remove(LoginWorldMsgID.OnBackKey, onBackKey);
        }

        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(LoginWorldMsgID.OnBackKey);
            _world.Messenger.Broadcast(LoginWorldMsgID.Setting_HidePanel, null);
        }
        private void onClickFinish()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.Setting_HidePanel, null);
        }


        public void LogicUpdate()
        {
            ResolutionConfig[] resolutionConfigs = GlobalConfig.ResolutionConfigs;
        }

        private void initLanguageComp()
        {
            _comps.Language.ClearOptions();

            IReadOnlyList<string> names = MultiLanguage.GetLanguageNames();
            var list = new List<Dropdown.OptionData>();

            // Starts at 1, past the key column's name.
            for (int i = 1; i < names.Count; i++)
            {
                Dropdown.OptionData optionData = new Dropdown.OptionData();
                optionData.text = names[i];
                list.Add(optionData);
            }
            _comps.Language.AddOptions(list);
            // Dropdown option k shows names[k + 1], and onLanguageChanged passes the option index
            // unchanged to SetLanguage.
            _comps.Language.value = MultiLanguage.LanguageIndex;
        }

        private void onLanguageChanged(int arg0)
        {
            MultiLanguage.SetLanguage(arg0);
        }

        private void initResolutionComp()
        {
            int index = 0;
            _comps.Resolution.ClearOptions();

            ResolutionConfig[] _configs = GlobalConfig.ResolutionConfigs;

            int screenWidth = GetSystemMetrics(SM_CXSCREEN);
            int screenHeight = GetSystemMetrics(SM_CYSCREEN);
            // If the Win32 call returns 0 or less, a 1920x1080 screen is assumed for filtering.
            if (screenWidth <= 0) screenWidth = 1920;
            if (screenHeight <= 0) screenHeight = 1080;

            // Screen.width and Screen.height are the current window size, used to preselect the
            // matching option.
            int w = Screen.width;
            int h = Screen.height;

            var list = new List<Dropdown.OptionData>();

            for (int i = 0; i < _configs.Length; i++)
            {
                ResolutionConfig config = _configs[i];

                // Configs larger than the monitor in either dimension are left out. For example,
                // on a 1920x1080 screen a 2560x1440 entry is skipped while 1600x900 is kept.
                if (config.Height <= screenHeight && config.Width <= screenWidth)
                {
                    // _resolutions.Count before the Add is the new option's index. If no config
                    // matches the current size, option 0 stays selected.
                    if (config.Height == h && config.Width == w) index = _resolutions.Count;

                    Dropdown.OptionData optionData = new Dropdown.OptionData();
                    optionData.text = string.Format("{0}x{1}", config.Width, config.Height);
                    list.Add(optionData);
                    _resolutions.Add(config);
                }
            }

            _comps.Resolution.AddOptions(list);

            _comps.Resolution.value = index;

            // The toggle starts from the current full-screen state, so closing without touching it
            // keeps that state.
            _comps.FullScreen.isOn = Screen.fullScreen;
        }

    }

}
