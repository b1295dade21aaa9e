/*
 * Moves this effect toward a target point each frame, mirrored to face left when the target lies
 * to its left, and calls Hurt on the owning GuardTower once it arrives, which drives that tower's
 * destroyed visuals.
 */
using EVLARO.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class GuardEffect : MonoBehaviour
    {
        [SerializeField]
        private Worlds.Battle.GuardTower _curTown;
        Vector3 TargetPos;

        /// <summary>
        /// Compared with a squared distance, so arrival counts within about 3.16 units (the square
        /// root of 10).
        /// </summary>
        float sqrArriveDistance = 10;
        float myspeed = 150;

        public void Init(Worlds.Battle.GuardTower _gTown, Vector3 pos)
        {
            this.TargetPos = pos;
            this._curTown = _gTown;
            if (this.transform.position.x - TargetPos.x > 0)
            {
                this.transform.localEulerAngles = new Vector3(0, 180,0);
            }
            StartCoroutine(MoveToTarget());
        }

        IEnumerator MoveToTarget()
        {
            while ((TargetPos - transform.position).sqrMagnitude > sqrArriveDistance)
            {
                this.transform.position = Vector3.MoveTowards(this.transform.position, TargetPos, myspeed * Time.deltaTime);
                yield return null;
            }

            _curTown.Hurt();
        }
    }
}
