/*
 * Chooses between a day child and a night child of a bullet effect based on the current battle
 * terrain's lighting. Init hides both, then activates exactly one and stores it in Current, so it
 * must run before Current is read.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class BulletDayNight : MonoBehaviour
    {
        /// <summary>
        /// 白天层级
        /// </summary>
        [Header("白天层级")]
        public Transform Day;

        /// <summary>
        /// 夜晚层级
        /// </summary>
        [Header("夜晚层级")]
        public Transform Night;

        /// <summary>
        /// 调试部分
        /// </summary>
        [Header("--以下部分仅调试或程序调用 不用配置--")]
        [SerializeField] bool isNight;

        /// <summary>
        /// 当前显示的层级
        /// </summary>
        [Header("当前显示的层级")]
        public Transform Current;

        public void Init()
        {
            Current = null;
            if (Day != null)
            {
                Day.gameObject.SetActive(false);
            }
            if (Night != null)
            {
                Night.gameObject.SetActive(false);
            }
            var world = WorldBase.Current as BattleWorld;
            // If the current world is not a BattleWorld or either child is unassigned, the failure
            // is logged with the object's path, both children stay hidden and Current stays null.
            if (world == null || Day == null || Night == null)
            {
                Debug.LogError($"[BulletDayNight]初始失败 {TransformHelper.FullPath(transform)}");
                return;
            }
            // LightHelper.IsNight makes the choice from the terrain's light type.
            isNight = LightHelper.IsNight(world.Terrain.LightType);
            if (isNight)
            {
                Current = Night;
                Night.gameObject.SetActive(true);
            }
            else
            {
                Current = Day;
                Day.gameObject.SetActive(true);
            }
        }
    }
}
