/*
 * Flies a bullet along a cubic Bezier curve from StartPos to PredictPos, turning it to face its
 * motion each frame. The two inner control points are rolled once at the start of LogicRun, and
 * the duration is drawn from the skill's BullentTime range. Progress is elapsed world time divided
 * by MoveTime, running from 0 toward 1. After the time runs out, BeforeMoveEnd and OnMoveEnd run
 * on the owning bullet.
 */
using System.Collections;
using UnityEngine;
using Unity.Mathematics;
using EVLARO.Core;
using System;

namespace Worlds.Battle.Bullet
{
    public class Missile : BallisticBase
    {
        /// <summary>
        /// Second and third control points of the curve, set by RandomBC.
        /// </summary>
        private Vector3 bPos;
        private Vector3 cPos;
        [SerializeField]
        private float interpolateAmout = 0;

        enum RelativePosition
        {
            None,
            Left,
            Right
        }

        public override IEnumerator LogicRun()
        {
            RandomBC(new Vector2(300, 400), new Vector2(200, 300));
            var pengzhang = BattleWorld.GlobalConfig[BattleGlobalConfigKeys.ArrowHitRange].Single;
            var startTime = _world.WorldTime;
            // The duration is rolled for each flight, so missiles from the same skill can land at
            // different times.
            attackData.MoveTime = UnityEngine.Random.Range(attackData.SkillConfig.BullentTime.x, attackData.SkillConfig.BullentTime.y);
            while (_world.WorldTime - startTime < attackData.MoveTime)
            {
                if (_world == null || gameObject == null || attackData.MoveTime <= 0)
                {
                    // Aborts by destroying the bullet without a fade and without running
                    // OnMoveEnd.
                    yield return Bullet.Destory(false);
                    yield break;
                }
                if (_world.GamePause)
                {
                    yield return null;
                }
                var beforePos = transform.position;
                // Example: 0.3 s into a 1.2 s flight gives a parameter of 0.25.
                interpolateAmout = (_world.WorldTime - startTime) / attackData.MoveTime;
                transform.position = CubicLerp(attackData.StartPos, bPos, cPos, attackData.PredictPos, interpolateAmout);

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

        /// <summary>
        /// x &gt; y gives Left and x &lt; y gives Right, swapped when flip is set. Equal values
        /// pick a side at random with even odds.
        /// </summary>
        private RelativePosition GetRelativePosition(float x, float y, bool flip = false)
        {
            if (x == y)
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                {
                    return RelativePosition.Left;
                }
                else
                {
                    return RelativePosition.Right;
                }
            }

            if (x > y)
            {
                if (!flip)
                {
                    return RelativePosition.Left;
                }
                return RelativePosition.Right;
            }

            if (!flip)
            {
                return RelativePosition.Right;
            }
            return RelativePosition.Left;
        }

        public void RandomBC()
        {
            var aPos = attackData.StartPos;
            var cPos = attackData.PredictPos;

            var xDir = GetRelativePosition(aPos.x, cPos.x);
            bPos = Vector3.zero;
            bPos.x = cPos.x;
            var sum = UnityEngine.Random.Range(200, 300);
            bPos.x += xDir == RelativePosition.Left ? sum * -1 : sum;
            bPos.y = aPos.y;
            var yDir = GetRelativePosition(aPos.y, cPos.y);
            sum = UnityEngine.Random.Range(50, 200);
            bPos.y += yDir == RelativePosition.Left ? sum * -1 : sum;

            this.cPos = Vector3.zero;
            this.cPos.x = this.bPos.x + (cPos.x - this.bPos.x) * UnityEngine.Random.Range(0.3f, 0.5f);
            this.cPos.y = this.bPos.y;
            var offset = Mathf.Abs((cPos.y - this.bPos.y) * UnityEngine.Random.Range(1.2f, 1.6f));
            this.cPos.y = yDir == RelativePosition.Left ? this.cPos.y - offset : this.cPos.y + offset;
        }

        /// <summary>
        /// LogicRun calls this with bY (300, 400) and cX (200, 300). B sits straight above the
        /// start by a roll from bY. C is shifted from the start's x by a roll from cX, to the
        /// negative side when the start is right of the target, and its y is midway between B and
        /// the target. Example: start (0,0), target (500,100), rolls 350 and 250 give B (0,350) and
        /// C (250,225). Both points have z of 0.
        /// </summary>
        public void RandomBC(Vector2 bY, Vector2 cX)
        {
            var aPos = attackData.StartPos;
            var cPos = attackData.PredictPos;

            bPos = Vector3.zero;
            bPos.x = aPos.x;
            bPos.y = aPos.y + UnityEngine.Random.Range(bY.x, bY.y);

            this.cPos = Vector3.zero;
            var xDir = GetRelativePosition(aPos.x, cPos.x);
            this.cPos.x = aPos.x;
            var xRand = UnityEngine.Random.Range(cX.x, cX.y);
            this.cPos.x += xDir == RelativePosition.Left ? -xRand : xRand;
            this.cPos.y = (bPos.y + cPos.y) / 2;
        }

        private Vector3 LinearLerp(Vector3 a, Vector3 b, float t)
        {
            return Vector3.Lerp(a, b, t);
        }

        private Vector3 QuadraticLerp(Vector3 a, Vector3 b, Vector3 c, float t)
        {
            var v1 = LinearLerp(a, b, t);
            var v2 = LinearLerp(b, c, t);
            return Vector3.Lerp(v1, v2, interpolateAmout);
        }

        /// <summary>
        /// Blends two quadratic curves over consecutive triples of points by t, which gives the
        /// cubic Bezier point.
        /// </summary>
        private Vector3 CubicLerp(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
        {
            var v1 = QuadraticLerp(a, b, c, t);
            var v2 = QuadraticLerp(b, c, d, t);
            return Vector3.Lerp(v1, v2, t);
        }
    }
}
