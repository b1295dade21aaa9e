/*
 * Runs the login scene. Create hooks the global Update, loads the scene, preloads HelpPart,
 * enables the login parts and starts the menu music. Update turns an Escape press into an
 * OnBackKey broadcast. This world's own OnBackKey handler, added without an order argument, opens
 * the exit prompt, while open panels add their own OnBackKey handlers with order arguments 9 or
 * 10.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Worlds.Login
{
    public class LoginWorld : WorldBase
    {
        /// <summary>
        /// Shared by the parts and record items of this world; handlers are keyed by
        /// LoginWorldMsgID and take one object payload.
        /// </summary>
        public IOrderedMessenger<LoginWorldMsgID, object> Messenger = new OrderedMessenger<LoginWorldMsgID, object>();

        /// <summary>
        /// As async void, this cannot be awaited, so callers go on before the scene loads; Update
        /// is hooked before the first await, so Escape during loading already broadcasts OnBackKey.
        /// </summary>
        public override async void Create(params object[] datas)
        {
            base.Create(datas);
            MonoSingleton<GlobalAppEventSystem>.I.UpdateListener += Update;
            await LoadScene("Worlds/Login/Login.unity");
            // HelpPart is loaded and preloaded before any part is enabled.
            await Part<HelpPart>().Proload();
            Part<LoginPart>().OnEnable();
            Part<SettingPart>().OnEnable();
            Part<VersionPart>().OnEnable();
            Part<InterfacePart>().OnEnable();
            Part<PromptBoxPart>().OnEnable();
            Part<ProductionTeamPart>().OnEnable();
            Part<HelpPart>().OnEnable();
            Messenger.Add(LoginWorldMsgID.OnBackKey, onClickBackKey);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("BGM_00_01");
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Messenger.Broadcast(LoginWorldMsgID.OnBackKey,null);
            }
        }

        public override void Destroy()
        {
            // Unhooks Update before base teardown so Escape presses stop reaching this world's
            // messenger.
            MonoSingleton<GlobalAppEventSystem>.I.UpdateListener -= Update;
            Messenger.Remove(LoginWorldMsgID.OnBackKey, onClickBackKey);
            base.Destroy();
        }

        private void onClickBackKey(object obj)
        {
            Messenger.Broadcast(LoginWorldMsgID.PromptBox_ShowExitPanel,null);
        }
    }
}
