/*
 * Moves a bullet in a straight line at a fixed speed toward the attack's predicted position. While
 * the target lives, it re-aims each frame at the target's hit point. On arrival it marks the
 * bullet as hit and hands control to the owning bullet's move-end handling.
 */
using System.Collections;
using UnityEngine;
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle.Bullet
{
    public class Beline : BallisticBase
    {
        public override IEnumerator LogicRun()
        {
            var bulletConfig = attackData.SkillConfig;
            // Without a skill config the speed falls back to 450 units per second, scaled each
            // frame by the world's delta time.
            float velocity = bulletConfig == null ? 450 : bulletConfig.FlySpeed;
            transform.position = attackData.StartPos;
            bool moveEnd = false;
            while (!moveEnd)
            {
                if (_world == null || gameObject == null)
                {
                    yield break;
                }
                if (_world.GamePause)
                {
                    yield return null;
                }

                // Once the target is dead or gone, PredictPos stops updating, so the bullet
                // finishes at the last point it was aiming for.
                if (attackData.Target != null && attackData.Target.IsDeath == false)
                {
                    attackData.PredictPos = attackData.GetTargetAttackedPos();
                }
                transform.position = Vector3.MoveTowards(transform.position, attackData.PredictPos, velocity * _world.WorldDeltaTime);
                var dir = (attackData.PredictPos - transform.position).normalized;
                if (dir != Vector3.zero)
                {
                    transform.up = dir;
                }
                if (VectorHelper.Approximately(transform.position, attackData.PredictPos))
                {
                    moveEnd = true;
                }
                yield return null;
            }
            Bullet.Hit = true;
            Bullet.OnMoveEnd();
        }
    }
}
