/*
 * Wires the map panel's buttons to the world messenger. Each map button sends
 * GameModeSelect_OpenPanel with its own index, and the test scene button sends the same message
 * with -1.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class MapInput : IPartInput
    {
        GameMapWorld _world;
        MapPanelComps _panelComps;
        public MapInput(GameMapWorld world)
        {
            _world = world;
            // Needs an active object named "MapPanel" that carries MapPanelComps.
            _panelComps = GameObject.Find("MapPanel").GetComponent<MapPanelComps>();
        }

        public void Dispose()
        {
            _panelComps = null;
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

            _panelComps.TestSceneBtn.onClick.AddListener(onClickTestSceneBtn);
            var trans = _panelComps.MapsNode;
            // Each button is renamed to its index, and its lambda captures that i, so every button
            // sends its own index.
            trans.Foreach<Button>(trans.childCount, (i, btn) => {
                btn.name = (i).ToString();
                btn.onClick.AddListener(() => { onClickFlag(i); });
            });
        }
        private void removeListener()
        {
            _panelComps.TestSceneBtn.onClick.RemoveListener(onClickTestSceneBtn);
            var trans = _panelComps.MapsNode;
            trans.Foreach<Button>(trans.childCount, (i, btn) => {
               // The lambdas above have no stored reference, so RemoveAllListeners is the only way
               // to detach them. It also removes any other runtime listeners on these buttons.
               btn.onClick.RemoveAllListeners();
            });
        }
        private void onClickFlag(int index)
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_OpenPanel, index);
        }

        public void LogicUpdate()
        {
        }

        private void onClickTestSceneBtn()
        {
            // Passes -1 in place of a map button index.
            _world.Messenger.Broadcast(GameMapWorldMsgID.GameModeSelect_OpenPanel, -1);
        }
    }
}
