/*
 * A battle-world part that advances IBulletMove objects each logic tick using the world's delta
 * time. When a movement reports completion, its Complete callback runs, and the bullet is then
 * dropped from the list and its GameObject destroyed. Enable, disable and dispose are forwarded to
 * the paired input and output objects built in the constructor.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class BulletMove : Part<BattleWorld>
    {
        private BulletMoveInput _partInput;
        private BulletMoveOutput _partOutput;

        List<IBulletMove> _bulletMoves = new List<IBulletMove>();
        private List<IBulletMove> _removes = new List<IBulletMove>();


        public BulletMove(WorldBase worldBase) : base(worldBase)
        {
            this._partInput = new BulletMoveInput(this._world);
            this._partOutput = new BulletMoveOutput(this._world);
        }

        public override void Dispose()
        {
            this._partInput.Dispose();
            this._partOutput.Dispose();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            this._partInput?.OnEnable();
            this._partOutput?.OnEnable();

            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            this._partInput.OnDisable();
            this._partOutput.OnDisable();

            removeListener();
        }

        void addListener()
        {

        }

        void removeListener()
        {

        }

        public override void LogicUpdate()
        {

            foreach (var bullet in _bulletMoves)
            {
                bullet.LogicUpdate(_world.WorldDeltaTime);
                if (bullet.IsComplete())
                {
                    // Complete runs before the object is destroyed, so the callback can still use
                    // Bullet_T.
                    bullet.Complete?.Invoke(bullet);
                    _removes.Add(bullet);
                }
            }

            // Removal waits until after the loop because changing a List during foreach throws
            // InvalidOperationException. Destroying the GameObject finishes at the end of the
            // frame, per Unity's Destroy.
            if (_removes.Count > 0)
            {
                foreach (var remove in _removes)
                {
                    _bulletMoves.Remove(remove);
                    UnityEngine.Object.Destroy(remove.Bullet_T.gameObject);
                }
                _removes.Clear();
            }
        }
    }
}
