/*
 * Builds and drives the version panel. On construction it hides the panel, starts filling its
 * content area from the VersionUpdate text asset and selects the update-log tab. The text is split
 * on '$' into entries. An entry starting with '&' names an image to load and show, and any other
 * entry becomes a text element. Each entry is instantiated under Content in order. The tab buttons
 * switch between the update-log and develop-plan views, and Finish broadcasts OnBackKey and then
 * Version_HidePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;
using System;
using EVLARO.Play;
using UnityEngine.AddressableAssets;
using System.Threading.Tasks;


namespace Worlds.Login
{
    public class VersionPartInput : IPartInput
    {
        private LoginWorld _world;

        private VersionPanelComps _comps;
        public VersionPartInput(LoginWorld world)
        {
            _world = world;
            _comps = GameObject.Find("VersionPartPanel").GetComponent<VersionPanelComps>();
            Init();
        }

        private void Init()
        {
            _comps.Panel.SetActive(false);
            InitVersionData();
            // Starts on the update-log tab, so its title and selection marker are set before any
            // click.
            onClickUpdateLog();
        }
        private async void InitVersionData()
        {
            var op= Addressables.LoadAssetAsync<TextAsset>("Worlds/VersionUpdate");
            var text = await op.Task;

            // For example, "Intro$&shot1$Notes" gives a text entry, an image loaded from
            // Worlds/Vesion/Image/shot1.png, and another text entry.
            string[] strs= text.text.Split('$');

            // Each await finishes before the next entry is created, so the children appear under
            // Content in the order they appear in the file.
            foreach (string str in strs)
            {
                if(str[0]=='&')
                {
                    var op2 = Addressables.InstantiateAsync("Worlds/Login/VersionPart/Image",_comps.Content);
                    var Obj = await op2.Task;
                    var op1 = Addressables.LoadAssetAsync<Sprite>("Worlds/Vesion/Image/" + str.Substring(1)+".png");
                    var ima=await op1.Task;
                    Obj.GetComponent<Image>().sprite = ima.texture.SetSize();
                }
                else
                {
                    var op2 = Addressables.InstantiateAsync("Worlds/Login/VersionPart/Text", _comps.Content);
                    var Obj = await op2.Task;
                    Obj.GetComponent<Text>().text = str;
                }
            }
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
            _comps.UpdateLog.onClick.AddListener(onClickUpdateLog);
            _comps.DevelopPlan.onClick.AddListener(onClickDevelopPlan);
        }
        private void removeListener()
        {
            _comps.Finish.onClick.RemoveListener(onClickFinish);
            _comps.UpdateLog.onClick.RemoveListener(onClickUpdateLog);
            _comps.DevelopPlan.onClick.RemoveListener(onClickDevelopPlan);
        }

        private void onClickFinish()
        {
            _world.Messenger.Broadcast(LoginWorldMsgID.OnBackKey,null);
            _world.Messenger.Broadcast(LoginWorldMsgID.Version_HidePanel,null);
        }

        private void onClickDevelopPlan()
        {
            _comps.Tittle.text = MultiLanguage.ToCL("71");
            _comps.DP_Select.SetActive(true);
            _comps.UL_Select.SetActive(false);
            _comps.DevelopPlanPanel.SetActive(true);
            _comps.UpdateLogPanel.SetActive(false);
        }

        /// <summary>
        /// This handler mirrors onClickDevelopPlan: each sets its own title text, shows its own
        /// marker and panel, and hides the other tab's marker and panel.
        /// </summary>
        private void onClickUpdateLog()
        {
            _comps.Tittle.text = MultiLanguage.ToCL("72");
            _comps.DP_Select.SetActive(false);
            _comps.UL_Select.SetActive(true);
            _comps.DevelopPlanPanel.SetActive(false);
            _comps.UpdateLogPanel.SetActive(true);
        }

        public void LogicUpdate()
        {
        }
    }

}
