/*
 * Holds scene references for the talent tree main panel: level rows, a tip box, close, reset,
 * cancel and save buttons, star text and a panel effect.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    /// <summary>
    /// 天赋树主界面
    /// </summary>
    public class TalentPartPanelComps : MonoBehaviour
    {
        public Transform[] Rows;
        public Button Close;
        public GameObject TipBox;
        public Text TipText_Title;
        public Text TipText_Content;
        public Button ResetTalent;
        public Button Cancel;       //取消购买
        public Button Save;         //确认购买
        public Text Star;
        public PanelEffect_1 PanelEffect;
    }
}
