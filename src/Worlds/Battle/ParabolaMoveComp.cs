/*
 * Flies this object along a parabola from StartPoint to EndPoint in a time chosen by distance,
 * then snaps it to EndPoint, calls OnMoveEnd, spawns the optional explosion and destroys itself.
 * StartPoint, EndPoint and Config must be set before the object is enabled, because OnEnable
 * derives the whole flight from them.
 */
using System;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class ParabolaMoveComp : MonoBehaviour
    {
        public GameObject ExplodePrefab;
        public Vector3 StartPoint;
        public Vector3 EndPoint;
        public SkillConfig Config;
        public Action<Vector3> OnMoveEnd;

        private float _movingTime;
        private Vector3 _gravity;
        private Vector3 _startVelocity;
        private BattleWorld _world;

        private float _totalTime;

        private void OnEnable()
        {
            _movingTime = 0;

            // Example: Range 200 and a distance of 100 give 0.5, so the time is midway between
            // BullentTime.x and .y; Mathf.Lerp clamps, so distances past Range use .y.
            float mag = (EndPoint - StartPoint).magnitude / Config.Range;
            _totalTime = Mathf.Lerp(Config.BullentTime.x, Config.BullentTime.y, mag);

            //必须保证抛出的时间
            _gravity = Vector3.down * Mathf.Lerp(-Config.Gravity.x,-Config.Gravity.y,mag);
            _startVelocity = VectorHelper.AccelerationStartVelocity(StartPoint, EndPoint, _gravity, _totalTime);


            _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            GetComponent<BulletDayNight>()?.Init();
            transform.position = StartPoint;
        }
        private void Update()
        {
            // Uses the time from before this frame's increment, so the first frame draws
            // StartPoint.
            transform.position = VectorHelper.Acceleration(StartPoint, _startVelocity, _gravity, _movingTime);
            _movingTime += _world.WorldDeltaTime;
            if (_movingTime >= _totalTime)
            {
                transform.position = EndPoint;
                OnMoveEnd?.Invoke(EndPoint);
                createExplode();
                Destroy(gameObject);
            }
        }
        private void createExplode()
        {
            if(ExplodePrefab == null)
            {
                return;
            }
            var explode = GameObjectHelper.Copy(ExplodePrefab, transform.parent);
            explode.transform.position = transform.position;
            explode.GetComponent<BulletDayNight>()?.Init();
            // The explosion destroys itself when its FX reports that playback has ended.
            explode.GetComponent<FX>().PlayEndAction += () => GameObject.Destroy(explode);
            explode.gameObject.SetActive(true);
        }
    }
}
