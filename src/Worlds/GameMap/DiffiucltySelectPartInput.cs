/*
 * Turns clicks on the difficulty panel into world messages. Each of the three difficulty buttons
 * broadcasts DiffiucltySelect with its index, 0, 1 or 2, and Close broadcasts
 * DiffiucltySelect_Hide. The panel is found by name on the first enable and cached, so it must
 * already exist. Listeners are removed using the same method references that were added.
 */
using EVLARO.Play;
using UnityEngine;
namespace Worlds.GameMap
{
    public class DiffiucltySelectPartInput : IPartInput
    {
        GameMapWorld _world;
        DiffiucltySelectPartPanelComps _comps;
        public DiffiucltySelectPartInput(GameMapWorld world)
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
                _comps = GameObject.Find("DiffiucltySelectPartPanel").GetComponent<DiffiucltySelectPartPanelComps>();
            }

            addListener();
        }

        public void OnDisable()
        {
            removeListener();
        }

        void addListener()
        {
            _comps.Diffiuclty_0.onClick.AddListener(onClickDiffiuclty_0);
            _comps.Diffiuclty_1.onClick.AddListener(onClickDiffiuclty_1);
            _comps.Diffiuclty_2.onClick.AddListener(onClickDiffiuclty_2);
            _comps.Close.onClick.AddListener(onClickClose);
        }

        void removeListener()
        {
            _comps.Diffiuclty_0.onClick.RemoveListener(onClickDiffiuclty_0);
            _comps.Diffiuclty_1.onClick.RemoveListener(onClickDiffiuclty_1);
            _comps.Diffiuclty_2.onClick.RemoveListener(onClickDiffiuclty_2);
            _comps.Close.onClick.RemoveListener(onClickClose);
        }

        void onClickClose() {
            // The output half hides the panel on this message, but the record is left unchanged
            // because the DiffiucltySelectPart save handler does not listen to it.
            _world.Messenger.Broadcast(GameMapWorldMsgID.DiffiucltySelect_Hide,null);
        }

        void onClickDiffiuclty_2()
        {
            // This single broadcast both saves the difficulty, through DiffiucltySelectPart, and
            // hides the panel, through DiffiucltySelectPartOutput.
            _world.Messenger.Broadcast(GameMapWorldMsgID.DiffiucltySelect, 2);

        }

        void onClickDiffiuclty_1()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.DiffiucltySelect, 1);
        }

        void onClickDiffiuclty_0()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.DiffiucltySelect, 0);
        }

        public void LogicUpdate()
        {
        }
    }
}
