/*
 * Trigger that, when a soldier whose type is listed in GlobalConfig.HeroConfigs enters, calls
 * ForciblyMove on it toward ReturnPos. It then deactivates its own GameObject, so it acts once per
 * activation.
 */
using UnityEngine;

public class HeBoReturn : MonoBehaviour
{
    public Transform ReturnPos;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<Worlds.Battle.SoldierBase>() != null && GlobalConfig.HeroConfigs.ContainsKey(collision.GetComponent<Worlds.Battle.SoldierBase>().Config.SoldierType))
        { //英雄到达
            collision.GetComponent<Worlds.Battle.Soldier.MoveComponent>().ForciblyMove(ReturnPos.position);
            gameObject.SetActive(false);
        }
    }
}
