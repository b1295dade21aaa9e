/*
 * Flies a bullet on a constant-acceleration arc from StartPos to PredictPos over MoveTime, with
 * attackData.Gravity as the vertical acceleration. Each frame the position is recomputed from
 * elapsed world time instead of being stepped. Hit is set when the target's position or its
 * attacked point comes within ArrowHitRange of the landing point. BeforeMoveEnd and OnMoveEnd run
 * after the flight time.
 */
using System.Collections;
using UnityEngine;
using Unity.Mathematics;
using EVLARO.Core;
using System;

namespace Worlds.Battle.Bullet
{
    public class Parabola : BallisticBase
    {
        public override IEnumerator LogicRun()
        {
            // On a planned miss, the landing point is re-rolled before the start velocity is
            // solved, so the arc ends at the missed spot.
            if (attackData.AttackTargetMissType != AttackTargetMissType.None)
            {
                attackData.RandPreditPosOnMiss();
            }
            var gravity = new Vector3(0, attackData.Gravity, 0);
            var start = attackData.StartPos;
            var starVelocity = VectorHelper.AccelerationStartVelocity(start, attackData.PredictPos, gravity, attackData.MoveTime);
            var startTime = _world.WorldTime;
            var pengzhang = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.ArrowHitRange].Single;
            var distance = 0.0f;
            while (_world.WorldTime - startTime < attackData.MoveTime)
            {
                if (_world == null || gameObject == null || attackData.MoveTime <= 0)
                {
                    Debug.LogError($"[LogicRun]_world:{_world}, gameObject:{gameObject}, attackData.MoveTime:{attackData.MoveTime}");
                    yield return Bullet.Destory(false);
                    yield break;
                }
                if (_world.GamePause)
                {
                    yield return null;
                }
                var t = _world.WorldTime - startTime;
                var beforePos = transform.position;
                distance = (attackData.GetTargetAttackedPos() - attackData.PredictPos).magnitude;
                // Hit is only ever set to true here, never cleared, so a target that comes within
                // range once during the flight counts as hit even if it leaves.
                if ((attackData.GetTargetPos() - attackData.PredictPos).magnitude <= pengzhang
                    || distance <= pengzhang)
                {
                    Bullet.Hit = true;
                }
                var pos = VectorHelper.Acceleration(start, starVelocity, gravity, t);
                transform.position = pos;

                var dir = (transform.position - beforePos).normalized;
                if (dir != Vector3.zero)
                {
                    transform.up = dir;
                }
                yield return null;
            }
            Bullet.BeforeMoveEnd();
            Bullet.OnMoveEnd();
        }
    }
}
