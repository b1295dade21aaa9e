/*
 * Has no motion of its own: it waits for the FX on the same object to finish, then marks the
 * bullet as hit and runs its move-end handling.
 */
using System.Collections;
using UnityEngine;

namespace Worlds.Battle.Bullet
{
    public class TargetPoint : BallisticBase
    {
        [SerializeField]
        private FX fx = null;
        public override IEnumerator LogicRun()
        {
            fx = GetComponent<FX>();
            if(fx == null)
            {
                yield break;
            }
            fx.PlayEndAction = () =>
            {
                Bullet.Hit = true;
                Bullet.OnMoveEnd();
            };
            yield break;
        }
    }
}
