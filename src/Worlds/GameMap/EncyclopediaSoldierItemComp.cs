/*
 * A soldier cell in the encyclopedia grid. Init shows the soldier's grid icon and makes the toggle
 * clickable only when the current GameMapWorld's MapData lists the soldier as unlocked. Turning
 * the toggle on broadcasts Book_SelectSoldier with the stored config.
 */
using EVLARO.Core;
using EVLARO.Play;

using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class EncyclopediaSoldierItemComp : MonoBehaviour
    {
        EncyclopediaSoldierConfig _config;

        private void Awake()
        {
            GetComponent<Toggle>().onValueChanged.AddListener(onValueChanged);
        }

        private void onValueChanged(bool arg0)
        {
            if (arg0)
            {
                (WorldBase.Current as GameMapWorld).Messenger.Broadcast(GameMapWorldMsgID.Book_SelectSoldier, _config);
            }
        }

        public void Init(EncyclopediaSoldierConfig config)
        {
            _config = config;
            if ((WorldBase.Current as GameMapWorld).MapData.UnlockSoldiers.Contains(config.SoldierType))
            {
                AddressablesHelper.SetSpritePath(transform.GetChild(0).GetComponent<Image>(), "ArtResources/Icons/" + config.GirdIcon + ".png");
                GetComponent<Toggle>().interactable = true;
            }
            else
            {
                // Locked soldiers show a fixed icon and cannot be selected.
                AddressablesHelper.SetSpritePath(transform.GetChild(0).GetComponent<Image>(), "ArtResources/Icons/Bkqs_20.png");
                GetComponent<Toggle>().interactable = false;
            }
            // Each Init clears the selection; resetSoldierGrid then reselects the first item if it
            // is unlocked.
            GetComponent<Toggle>().isOn = false;
        }
    }
}
