/*
 * Wires the prompt box buttons to LoginWorld messages. The no button hides the panel, the archive
 * confirm button asks for the stored record to be destroyed and then hides the panel, and the exit
 * confirm button quits the application. Listeners are attached in OnEnable and detached in
 * OnDisable, so they respond only while the part is enabled. The panel components are found
 * through the scene object named PromptBoxPanel when the object is constructed.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;
using EVLARO.Play;


namespace Worlds.Login
{
    public class PromptBoxPartInput : IPartInput
    {
        private LoginWorld _world;

        private PromptBoxPanelComps _comps;
        public PromptBoxPartInput(LoginWorld world)
        {
            _world = world;
            _comps = GameObject.Find("PromptBoxPanel").GetComponent<PromptBoxPanelComps>();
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
            _comps.BtnN.onClick.AddListener(onClickClose);
            _comps.aBtnY.onClick.AddListener(onClickBtnArchive);
            _comps.eBtnY.onClick.AddListener(onClickExit);
        }
        private void removeListener()
        {
            _comps.BtnN.onClick.RemoveListener(onClickClose);
            _comps.aBtnY.onClick.RemoveListener(onClickBtnArchive);
            _comps.eBtnY.onClick.RemoveListener(onClickExit);
        }

        private void onClickClose()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.PromptBox_HidePanel,null);
        }

        private void onClickBtnArchive()
        {
            // _comps.Obj is the payload that PromptBoxPartOutput stored when the archive prompt
            // was shown, so DestroyRecord receives the object that opened the prompt.
            _world.Messenger.Broadcast(LoginWorldMsgID.DestroyRecord,_comps.Obj);
            onClickClose();
        }

        private void onClickExit()
        {
            Application.Quit();
            _world.Messenger.Broadcast(LoginWorldMsgID.PromptBox_HidePanel,null);
        }

        public void LogicUpdate()
        {
            
        }
    }

}
