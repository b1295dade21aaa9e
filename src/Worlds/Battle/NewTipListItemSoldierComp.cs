/*
 * Tip list entry for a newly unlocked soldier. Init hides the entry until its icon sprite finishes
 * loading. A click broadcasts NewTip_ShowSoldierBox with the config, plays a sound and destroys
 * the entry, so each entry opens the box once.
 */
using EVLARO.Core;
using EVLARO.Play;
using Worlds.GameMap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Worlds.Battle
{
	public class NewTipListItemSoldierComp : MonoBehaviour, IPointerClickHandler
    {
        public UnityEngine.UI.Image Icon;
        private EncyclopediaSoldierConfig _config;

        public void Init(EncyclopediaSoldierConfig config)
        {
            this._config = config;
            this.gameObject.SetActive(false);
            AddressablesHelper.SetSpritePath(this.Icon, $"ArtResources/Icons/{config.GirdIcon}.png", () =>
            {
                this.gameObject.SetActive(true);
            });
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            BattleWorld world = (WorldBase.Current as BattleWorld);
            world.Messenger.Broadcast(BattleWorldMsgID.NewTip_ShowSoldierBox, _config);
            AudioManagerSource.I.PlayAsync("SFX_War_02");
            Destroy(this.gameObject);
        }
    }
}
