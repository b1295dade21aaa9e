/*
 * Plays the entry circle's Spine animation only while soldiers use the linked TransferHole. The
 * animation stays frozen until an offensive soldier on one of the hole's source paths enters, and
 * that entry also starts the exit circle. Each entry moves the stop time to AnimTime world seconds
 * ahead.
 */
using EVLARO.Core;
using EVLARO.Play;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class TransferHoleEnterCircle : MonoBehaviour
    {
        public float AnimTime = 2;
        public SkeletonGraphic Graphic;
        public TransferHoleExitCircle ExitCircle;
        public TransferHole EnterComp;
        BattleWorld _world;
        Coroutine _animShow;
        float _endTime;
        void Awake()
        {
            _world = WorldBase.Current as BattleWorld;
            gameObject.layer = Layers.Terrain;
            Graphic.AnimationState.TimeScale = 0;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            var soldier = other.GetComponent<SoldierBase>();
            if (soldier == null)
                return;
            var path = EnterComp.Path2Path;
            if (soldier.Faction == Faction.Offensive && path.Exists(p => p.x == soldier.PathID))
            {
                onEnter();
                ExitCircle.OnEnter(other);
            }
        }

        void onEnter()
        {
            _endTime = _world.WorldTime + AnimTime;
            // Only one coroutine runs, and later entries just extend _endTime. For example, with
            // AnimTime 2, entries at world times 10 and 11.5 stop the animation after 13.5.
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
                // The end is checked once per second of scaled time, so the animation can run up
                // to about a second past _endTime.
                yield return new WaitForSeconds(1);
            }
            Graphic.AnimationState.TimeScale = 0;
            _animShow = null;
        }
    }
}
