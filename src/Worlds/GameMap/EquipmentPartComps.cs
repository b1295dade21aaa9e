/*
 * Inspector-assigned references to the equipment panel's lists, buttons, detail texts and effect;
 * EquipmentPartInput looks this up on the object named EquipmentPartPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;

namespace Worlds.GameMap
{
    public class EquipmentPartComps: MonoBehaviour
    {
        public Transform ItemRowsContent;
        public Transform Pages;
        public Transform ReadyEquip;
        public Button btnEquip;
        public Button btnRemove;
        public Button btnClose;
        public Button btnCanelRSelect;
        public Text Name;
        public Text Content;
        public Text Desc;
        public Text Lock;
        public Image Icon;
        public Scrollbar HorizontalScroll;
        public PanelEffect_1 PanelEffect;
    }
}
