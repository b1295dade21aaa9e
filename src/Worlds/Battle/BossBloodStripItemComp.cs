/*
 * Unity component for a single boss health bar. Assigning SoldierBase makes the bar visible again
 * through a unit scale and shows the soldier's localized name; ResetHP then fills HPImg with the
 * ratio HP / MaxHP.
 */
using UnityEngine;
using UnityEngine.UI;
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class BossBloodStripItemComp : MonoBehaviour
    {       
        private SoldierBase soldierBase;
        public SoldierBase SoldierBase
        {
            get
            {
                return soldierBase;
            }
            set
            {
                soldierBase = value;
                // The output hides this item by setting its scale to zero when the tracked soldier
                // dies, so assigning a new soldier restores unit scale to show it again.
                this.transform.localScale = Vector3.one;
                tName.text = MultiLanguage.ToCL(soldierBase.Config.Name);
            }
        }
        
        public Image HPImg;
        public Text tName;
        
        public void ResetHP()
        {
            if (soldierBase == null)
            {
                return;
            }
            // The bar only follows soldiers with LifeLevel 10 or higher, which is the same
            // threshold the output uses when it picks a soldier to assign.
            if (soldierBase.Config.LifeLevel < 10)
            {
                return;
            }
            var hp = soldierBase.HP / soldierBase.MaxHP;
            HPImg.fillAmount = hp;
        }
    }
}
