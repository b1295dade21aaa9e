/*
 * Trigger area that casts the YiHuaBianShen skill of any soldier of the matching type that enters
 * it.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class SoldierConvert : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other)
        {
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            // Colliders without a SoldierBase are ignored.
            if (soldier == null) return;

            if (soldier.Config.SoldierType ==  "寄生勇士")
            {
                YiHuaBianShen yi = soldier.skillManager.Get(SkillNames.YiHuaBianShen) as YiHuaBianShen;
                yi.CastSkill();
            }
        }
    }
}
