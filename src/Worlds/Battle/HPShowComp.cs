/*
 * Per-soldier HP bar that becomes hidden (zero scale) whenever a soldier is assigned. It stays
 * hidden until ResetHP first sees the soldier below full HP, then shows the HP fill ratio.
 */
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    // 挂载在组件预制体上，用来显示血量条
    public class HPShowComp : MonoBehaviour
    {
        public bool Enable
        {
            get;
            set;
        }
        private SoldierBase soldierBase;
        public SoldierBase SoldierBase
        {
            get => soldierBase;
            set
            {
                soldierBase = value; 
                // Assigning a soldier resets the scale to zero, so a bar always starts hidden for
                // its new soldier.
                transform.localScale = Vector3.zero;
            }
        }
        public Image HPImg;

        public void ResetHP()
        {
            // The bar becomes visible the first time HP is below MaxHP; Enable stops this from
            // running again, and nothing here hides the bar afterwards.
            if (!Enable && SoldierBase.HP < SoldierBase.MaxHP)
            {
                transform.localScale = Vector3.one;
                Enable = true;
            }
            float hp = SoldierBase.HP / SoldierBase.MaxHP;
            HPImg.fillAmount = hp;
        }
    }
}
