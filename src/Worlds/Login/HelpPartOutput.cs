/*
 * Controls whether the help panel is shown, driven by world messages: the panel starts hidden,
 * opens on an OpenHelpPanel message, and while open handles the back-key message to close itself.
 */
using UnityEngine;
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Login
{
    public class HelpPartOutput : IPartOutput
    {
        private LoginWorld _world;
        private HelpPanelComps _comps;
        public HelpPartOutput(LoginWorld world)
        {
            _world = world;
            _comps = GameObject.Find("HelpPanel").GetComponent<HelpPanelComps>();
        }
        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            // The panel is hidden each time this is enabled; only the open message shows it.
            _comps.gameObject.SetActive(false);
            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(LoginWorldMsgID.OpenHelpPanel, onOpenHelpPanel);
        }
        private void removeListener()
        {
            _world.Messenger.Remove(LoginWorldMsgID.OpenHelpPanel, onOpenHelpPanel);
        }

        private void onOpenHelpPanel(object obj)
        {
            _comps.PanelEffect.Show();
            // The back-key handler is registered only while the panel is open and is removed again
            // in onBackKey, so the back key closes this panel once per opening.
            _world.Messenger.Add(LoginWorldMsgID.OnBackKey, onBackKey, 10);
        }

        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(LoginWorldMsgID.OnBackKey);
            _comps.PanelEffect.Hide();
            _world.Messenger.Remove(LoginWorldMsgID.OnBackKey, onBackKey);

        }

        public void LogicUpdate()
        {
        }

    }
}
