/*
 * Inspector-facing references to the guard panel's buttons, tip, detail view, card template and
 * scrollbar, read by GuardPartInput and GuardPartOutput once they find the GuardPanel object.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.UI;
namespace Worlds.GameMap
{
    /// <summary>
    /// 界面组件
    /// </summary>
    public class GuardPartPanelComps : MonoBehaviour
    {
        public Button Close;
        public Button ViewClose;

        public Button BtnL;
        public Button BtnR;
        public PanelEffect_1 PanelEffect;

        public GameObject gView;
        public GameObject content;
        public GameObject Tip;

        public GameObject CardItem;
        public Scrollbar Scrollbar;
    }
}
