/*
 * Wires the help panel's buttons: close hides the panel through its effect, and the two link
 * buttons open fixed web addresses in the system browser. Listeners are added on enable and
 * removed on disable, so enable and disable calls should alternate, or a button would call its
 * handler more than once.
 */
using UnityEngine;
using EVLARO.Core;
using EVLARO.Play;
namespace Worlds.Login
{
    public class HelpPartInput : IPartInput
    {
        private LoginWorld _world;
        private HelpPanelComps _comps;
        public HelpPartInput(LoginWorld world)
        {
            _world = world;
            // Needs an active object named HelpPanel with a HelpPanelComps component to exist at
            // construction time.
            _comps = GameObject.Find("HelpPanel").GetComponent<HelpPanelComps>();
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
            _comps.Close.onClick.AddListener(onClickClose);
            _comps.Url.onClick.AddListener(onClickURL);
            _comps.DiscordUrl.onClick.AddListener(onClickDiscordURL);
        }

        private void removeListener()
        {
            _comps.Close.onClick.RemoveListener(onClickClose);
            _comps.Url.onClick.RemoveListener(onClickURL);
            _comps.DiscordUrl.onClick.RemoveListener(onClickDiscordURL);
        }
        private void onClickURL()
        {

            Application.OpenURL("https://store.steampowered.com/app/2050510/_/");
        }

        private void onClickDiscordURL()
        {
            Application.OpenURL("http://discord.gg/QCyEBVSupb");
        }

        private void onClickClose()
        {

            // Hides the panel through the effect instead of deactivating the object directly.
            _comps.PanelEffect.Hide();
        }

        public void LogicUpdate()
        {
        }
    }
}
