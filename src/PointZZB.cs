/*
 * On a click while the parent BehaviorDesignerTalkComp's StartDH flag is false, finds the object
 * named WeatherSystem, shows a sandstorm on it and sets the flag, so later clicks do nothing.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.Battle;

public class PointZZB : MonoBehaviour, IPointerClickHandler
    {
        private Worlds.Battle.BehaviorDesignerTalkComp BDTalkComp;
        private void Awake()
        {
            BDTalkComp = GetComponentInParent<BehaviorDesignerTalkComp>();

        }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!BDTalkComp.StartDH)
            {
                Debug.Log("PointZZB");
                GameObject.Find("WeatherSystem").GetComponent<WeatherSystem>().Show(WeatherName.SandStorm);
                BDTalkComp.StartDH = true;
            }

        }
    }
