/*
 * Mirrors the entry circle for the exit side. Its frozen Spine animation starts only when the
 * entry circle calls OnEnter, whose collider argument is ignored, and it plays until AnimTime
 * world seconds after the latest call.
 */
using EVLARO.Play;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class TransferHoleExitCircle : MonoBehaviour
    {
        public float AnimTime = 2;
        public SkeletonGraphic Graphic;
        public TransferHole EnterComp;
        BattleWorld _world;
        Coroutine _animShow;
        float _endTime;

        void Awake()
        {
            _world = WorldBase.Current as BattleWorld;
            Graphic.AnimationState.TimeScale = 0;
            gameObject.layer = Layers.Terrain;
        }
        internal void OnEnter(Collider2D other)
        {
            onEnter();
        }

        void onEnter()
        {
            _endTime = _world.WorldTime + AnimTime;
            if (_animShow == null)
            {
                _animShow = StartCoroutine(Anim());
            }
        }

        IEnumerator Anim()
        {
            Graphic.AnimationState.TimeScale = 1;
            while (_world.WorldTime < _endTime)
            {
                // Checked once per second of scaled time, so stopping can lag _endTime by up to a
                // second.
                yield return new WaitForSeconds(1);
            }
            Graphic.AnimationState.TimeScale = 0;
            _animShow = null;
        }
    }
}
