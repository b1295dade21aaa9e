/*
 * Shows exactly one of two layers, Day or Night, to match the camp's day/night state. It
 * subscribes to the static CampPart light-change event in Awake, applies the current state once in
 * Start and unsubscribes in OnDestroy. Each notification reruns the same switch.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using EVLARO.Core.SpineAnimationCtrl;
using Worlds.Battle;
using static Worlds.GameMap.CampPart;

namespace EVLARO.Core
{
    public class CampPartLightComp : MonoBehaviour
    {
        [Header("白天层级")]
        public GameObject Day;

        [Header("夜晚层级")]
        public GameObject Night;

        [Header("--以下部分仅调试或程序调用 不用配置--")]
        [SerializeField]
        private bool isNight;

        [Header("当前显示的层级")]
        public GameObject Current;

        private void Awake()
        {
            Worlds.GameMap.CampPart.OnLightChanged += OnLightChanged;
        }

        private void Start()
        {
            OnLightChanged();
        }

        public void OnLightChanged()
        {
            // Both layers are hidden first so only the chosen one stays active, whatever was shown
            // before; Day and Night must be assigned.
            Current = null;
            Day.SetActive(false);
            Night.SetActive(false);

            isNight = Worlds.GameMap.CampPart.GetCampDayOrNight();
            if(isNight)
            {
                Current = Night;
                Night.SetActive(true);
            }
            else
            {
                Current = Day;
                Day.SetActive(true);
            }
            
        }

        private void OnDestroy()
        {
            Worlds.GameMap.CampPart.OnLightChanged -= OnLightChanged;
        }

    }
}
