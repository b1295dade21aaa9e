/*
 * Shows hover tips for one button on the game mode panel. showType picks the tip, and the tip text
 * is a localized label looked up from a numeric text key. The owning panel must call Init with its
 * component set before hovers take effect. The difficulty tip shows on every hover, while the mode
 * tips show only when the button's toggle is not interactable, placed at a fixed offset from the
 * button.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Worlds.GameMap
{
    /// <summary>
    /// 模式按钮逻辑拆分出来
    /// </summary>
    public class GameModeSelectItemComp: MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private GameModeSelectPanelComps _comps;
        public ShowType showType;
        private GameMapWorld _world;
        public void Init(GameModeSelectPanelComps comps)
        {
            _world = WorldBase.Current as GameMapWorld;
            _comps = comps;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hovers that arrive before Init are ignored.
            if (_world == null)return;

            string tipname = GetShowTipName(showType).ToCL();

            switch(showType)
            {
                case ShowType.Dif:
                    _comps.Default.DifTip.SetActive(true);
                    // Difficulty plus 7 is used as a text key, so difficulty 2 looks up key 9.
                    _comps.Default.DifTip_Text.text = tipname + "：" + (_world.MapData.Difficulty + 7).ToString().GetLanguageText();
                    break;
                case ShowType.Hero:
                    if (GetComponent<Toggle>().interactable)
                        break;
                    _comps.Default.ModeTip.SetActive(true);
                    // The offset is added to this button's local position; Steel and NightRaid use
                    // the same offset.
                    _comps.Default.ModeTip.transform.localPosition = transform.localPosition + new Vector3(298, -84, 0);
                    _comps.Default.ModeTip_Text.text = tipname;
                    break;
                case ShowType.Steel:
                    if (GetComponent<Toggle>().interactable)
                        break;
                    _comps.Default.ModeTip.SetActive(true);
                    _comps.Default.ModeTip.transform.localPosition = transform.localPosition + new Vector3(298, -168, 0);
                    _comps.Default.ModeTip_Text.text = tipname;
                    break;
                case ShowType.NightRaid:
                    if (GetComponent<Toggle>().interactable)
                        break;
                    _comps.Default.ModeTip.SetActive(true);
                    _comps.Default.ModeTip.transform.localPosition = transform.localPosition + new Vector3(298, -168, 0);
                    _comps.Default.ModeTip_Text.text = tipname;
                    break;

            }


        }
        public void OnPointerExit(PointerEventData eventData)
        {
            // Exit mirrors enter, hiding only the tips that enter could have shown for the same
            // type and toggle state.
            switch (showType)
            {
                case ShowType.Dif:
                    _comps.Default.DifTip.SetActive(false);
                    break;
                case ShowType.Hero:
                    if (GetComponent<Toggle>().interactable)
                        break;
                    _comps.Default.ModeTip.SetActive(false);
                    break;
                case ShowType.Steel:
                    if (GetComponent<Toggle>().interactable)
                        break;
                    _comps.Default.ModeTip.SetActive(false);
                    break;
                case ShowType.NightRaid:
                    if (GetComponent<Toggle>().interactable)
                        break;
                    _comps.Default.ModeTip.SetActive(false);
                    break;
            }
        }
        /// <summary>
        /// Returns a text key as a string, not display text; callers localize it with ToCL. Any
        /// type without a case here gets the default key 14.
        /// </summary>
        public static string GetShowTipName(ShowType mode)
        {
            string des = 14.ToString();
            switch (mode)
            {
                case ShowType.Dif:
                    des = 5.ToString();
                    break;
                case ShowType.Hero:
                    des = 81.ToString();
                    break;
                case ShowType.Steel:
                    des = 82.ToString();
                    break;
                case ShowType.NightRaid:
                    des = 11.ToString();
                    break;
            }
            return des;
        }

    }
}
