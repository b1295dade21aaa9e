/*
 * List entry that labels itself with its path ID. While the pointer is over it, the battle
 * terrain's road manager shows that path's arrow, and the arrow closes on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Worlds.Battle.ManualSoldierBuild
{
    public class PathItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Text Text;
        public Button Btn;
        private int _pathID;
        public void Init(int pathID)
        {
            _pathID = pathID;
            // The ID is padded to two digits, e.g. ID 3 shows Path_03.
            Text.text = $"Path_{_pathID:D2}";
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Nothing happens when the current world is not a BattleWorld.
            var worldBase = BattleWorld.Current as BattleWorld;
            if (worldBase != null)
            {
                var world = worldBase;
                world.Terrain.soldierRoadManager.ShowArrow(this._pathID);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            var worldBase = BattleWorld.Current as BattleWorld;
            if (worldBase != null)
            {
                var world = worldBase;
                world.Terrain.soldierRoadManager.CloseArrow();
            }
        }
    }
}
