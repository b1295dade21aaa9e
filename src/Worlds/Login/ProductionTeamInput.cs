/*
 * Wires the credits panel's buttons. The back button broadcasts ProductionTeam_HidePanel, which
 * ProductionTeamOutput handles, and the other three open fixed external pages through
 * Application.OpenURL. Listeners exist only between OnEnable and OnDisable.
 */
using System;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.Events;

namespace Worlds.Login
{
    /// <summary>
    /// Button input for the credits panel: the back button and the three links.
    /// </summary>
    public class ProductionTeamInput : IPartInput, IDisposable, IEnabled, ILogicUpdate
    {
        private LoginWorld _world;
        private ProductionTeamPanelComps _comps;
        public ProductionTeamInput(LoginWorld world)
        {
            _world = world;
            // GameObject.Find skips inactive objects, so ProductionTeamPanel must be active at
            // construction; ProductionTeamOutput looks up the same object.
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
            _comps.BtnBack.onClick.AddListener(onClickBack);
            _comps.BtnBi.onClick.AddListener(onBiliBili);
            _comps.BtnWb.onClick.AddListener(onWeiBo);
            _comps.BtnTt.onClick.AddListener(onTwitter);
        }

        private void removeListener()
        {
            _comps.BtnBack.onClick.RemoveListener(onClickBack);
            _comps.BtnBi.onClick.RemoveListener(onBiliBili);
            _comps.BtnWb.onClick.RemoveListener(onWeiBo);
            _comps.BtnTt.onClick.RemoveListener(onTwitter);
        }

        private void onBiliBili()
        {
            // Application.OpenURL passes the address to the platform's default handler rather than
            // showing it in the game.
            Application.OpenURL("https://b23.tv/example"); 
        }

        private void onWeiBo()
        {
            Application.OpenURL("https://weibo.com/u/0000000000"); 
        }

        private void onTwitter()
        {
            Application.OpenURL("https://twitter.com/example_studio"); 
        }

        private void onClickBack()
        {
            // Nothing is hidden here; ProductionTeamOutput hides the panel, removes its back-key
            // handler and closes the mask.
            _world.Messenger.Broadcast(LoginWorldMsgID.ProductionTeam_HidePanel,null);
        }

        public void LogicUpdate()
        {
        }
    }
}
