/*
 * Shows the blood variant whose BloodConfig key matches a color string on an FX object. The effect
 * ends at once when no color is given, when no config matches, or when the effect's position lies
 * inside any BoundingBox under the battle terrain. It also ends when its particle system stops.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    [RequireComponent(typeof(FX))]
    public class BulletBlood : MonoBehaviour
    {
        public List<BloodConfig> bloodConfigs = new List<BloodConfig>();

        private FX fx;

        private SoldierBase Prt;

        /// <summary>
        /// Every early exit calls OnFXPlayEnd, so a suppressed effect still finishes its lifecycle.
        /// Only the success path leaves the effect running until its particles stop.
        /// </summary>
        public void Show(string colorStr, SoldierBase prt)
        {
            fx = GetComponent<FX>();
            this.Prt = prt;
            if (string.IsNullOrEmpty(colorStr))
            {
                fx?.OnFXPlayEnd();
                return;
            }
            BloodConfig bloodConfig = bloodConfigs.Find(s => s.Str == colorStr);
            if (bloodConfig == null)
            {
                Debug.LogError("找不到" + colorStr + "的配置");
                fx?.OnFXPlayEnd();
                return;
            }

            //屏蔽范围隐藏的
            if (IsHide())
            {
                fx?.OnFXPlayEnd();
                return;
            }

            bloodConfig.Trs?.gameObject.SetActive(true);
        }

        /// <summary>
        /// 是否需要隐藏
        /// </summary>
        /// <returns></returns>
        private bool IsHide()
        {
            // Without a current BattleWorld it logs an error and reports "not hidden", so the
            // blood is still shown.
            var _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            if (_world == null)
            {
                Debug.LogError("world == null");
                return false;
            }
            TerrainComps terrain = _world.Terrain;
            bool active = false;
            var boundingBoxs = terrain.GetComponentsInChildren<EVLARO.Core.BoundingBox>();
            if (boundingBoxs.Length > 0)
            {
                foreach (var c in boundingBoxs)
                {
                    if (c.OverlapPoint(transform.position))
                    {
                        active = true;
                        break;
                    }
                }
            }
            return active;
        }

        /// <summary>
        /// Unity message sent when a particle system on this object stops with its stop action set
        /// to Callback. fx is set only in Show, so before Show this does nothing.
        /// </summary>
        public void OnParticleSystemStopped()
        {
            fx?.OnFXPlayEnd();
        }

    }
}
