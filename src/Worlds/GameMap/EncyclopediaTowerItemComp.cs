/*
 * A tower cell in the encyclopedia tower grid. Init stores the TowerConfig and makes the toggle
 * clickable when the (tower type, level) pair is in MapData.UnlockTowers. Turning the toggle on
 * broadcasts Book_SelectTower with that config.
 */
using EVLARO.Core;
using EVLARO.Play;

using UnityEngine;
using UnityEngine.UI;

using Worlds.Battle;

namespace Worlds.GameMap
{
    public class EncyclopediaTowerItemComp : MonoBehaviour
    {
        TowerConfig _config;

        private void Awake()
        {
            GetComponent<Toggle>().onValueChanged.AddListener(onValueChanged);
        }

        private void onValueChanged(bool arg0)
        {
            if (arg0)
            {
                (WorldBase.Current as GameMapWorld).Messenger.Broadcast(GameMapWorldMsgID.Book_SelectTower, _config);
            }
        }

        public void Init(TowerConfig config)
        {
            _config = config;
            GameMapWorld world = WorldBase.Current as GameMapWorld;
            // The unlock key is the tower type as an int paired with the level; for example, type
            // 2 at level 3 checks (2, 3).
            Vector2Int key = new Vector2Int((int)config.TowerType, config.Level);
            if (world.MapData.UnlockTowers.Contains(key))
            {
                AddressablesHelper.SetSpritePath(transform.GetChild(0).GetComponent<Image>(), "ArtResources/Icons/" + config.Icon2 + ".png");
                GetComponent<Toggle>().interactable = true;
            }
            else
            {
                // A locked cell keeps whatever icon its Image already had.
                GetComponent<Toggle>().interactable = false;
            }
        }
    }
}
