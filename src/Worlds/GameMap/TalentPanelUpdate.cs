/*
 * Handles pointer input on a talent entry: a click broadcasts ClickTalentItem with its config and
 * plays a UI sound, while hovering shows and hides gEnter.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.GameMap
{
    [RequireComponent(typeof(Button))]
    public class TalentPanelUpdate : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler,IPointerExitHandler
    {
        GameMapWorld _world;
        public TalentConfig Config;
        public GameObject gEnter;

        public void Init(TalentConfig config,GameMapWorld world)
        {
            // Init must run before any click, because OnPointerClick uses _world without a check.
            Config = config;
            _world = world;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.ClickTalentItem, Config);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_UI_05");
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            gEnter?.SetActive(true);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            gEnter?.SetActive(false);
        }
    }
}
