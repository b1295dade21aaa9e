/*
 * Turns encyclopedia panel input into world messages. Close broadcasts CloseBookPanel. Each switch
 * toggle broadcasts Book_ShowSoldierPanel or Book_ShowTowerPanel, depending on its PanelType, but
 * only when it turns on. The panel is found by name on the first enable and cached. The switches
 * are walked the same way when adding and when removing, so the same handlers get detached.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;
namespace Worlds.GameMap {
    public class EncyclopediaPartInput: IPartInput {
        GameMapWorld _world;
        EncyclopediaPartPanelComps _comps;
        public EncyclopediaPartInput(GameMapWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            if (_comps == null) {
                _comps = GameObject.Find("EncyclopediaPartPanel").GetComponent<EncyclopediaPartPanelComps>();
            }

            addListener();
        }


        public void OnDisable() {
            removeListener();
        }

        void addListener() {
            _comps.Close.onClick.AddListener(onClickClose);



            // Walks the EncyclopediaSwitchItemComp children of SwitchList, with 2 passed as given;
            // a switch whose PanelType is neither Soldier nor Tower gets no listener.
            TransformHelper.Foreach<EncyclopediaSwitchItemComp>(_comps.SwitchList, 2, (idx, comp) => {
                if (comp.PanelType == EncyclopediaPanelType.Soldier) {
                    comp.GetComponent<Toggle>().onValueChanged.AddListener(onValueChangedSoldier);
                }
                else if (comp.PanelType == EncyclopediaPanelType.Tower) {
                    comp.GetComponent<Toggle>().onValueChanged.AddListener(onValueChangedTower);
                }

            });


        }

        void removeListener() {
            _comps.Close.onClick.RemoveListener(onClickClose);
            TransformHelper.Foreach<EncyclopediaSwitchItemComp>(_comps.SwitchList, 2, (idx, comp) => {
                if (comp.PanelType == EncyclopediaPanelType.Soldier) {
                    comp.GetComponent<Toggle>().onValueChanged.RemoveListener(onValueChangedSoldier);
                }
                else if (comp.PanelType == EncyclopediaPanelType.Tower) {
                    comp.GetComponent<Toggle>().onValueChanged.RemoveListener(onValueChangedTower);
                }

            });
        }

        /// <summary>
        /// A toggle being turned off is ignored, so only the toggle that becomes on broadcasts.
        /// </summary>
        void onValueChangedTower(bool arg0) {
            if (arg0) {
                _world.Messenger.Broadcast(GameMapWorldMsgID.Book_ShowTowerPanel, null);
            }
        }

        void onValueChangedSoldier(bool arg0) {
            if (arg0) {
                _world.Messenger.Broadcast(GameMapWorldMsgID.Book_ShowSoldierPanel, null);
            }
        }

        void onClickClose() {
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseBookPanel, null);
        }

        public void LogicUpdate()
        {
        }
    }
}
