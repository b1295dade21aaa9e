/*
 * Moves a transform in a straight line toward EndPoint at Speed units per second, and reports
 * completion once it arrives.
 */
using System;
using UnityEngine;

namespace Worlds.Battle {
    public class BulletMove_Line : IBulletMove
    {
		public Transform Bullet_T { get;  set; }
        public Vector3 EndPoint;
        public float Speed;
        public Vector3 StartPoint { get ; set; }
        public Action<IBulletMove> Complete { get ; set; }

        public bool IsComplete()
		{
			// MoveTowards places the transform exactly on EndPoint when the step reaches it, and
			// Vector3 == tolerates tiny differences, so arrival is detected. With Speed 100 and a
			// 0.02 s tick, each step covers 2 units.
			return Bullet_T.position == EndPoint;
		}

		public void LogicUpdate(float deltaTime)
		{
            Bullet_T.position = Vector3.MoveTowards(Bullet_T.position, EndPoint, deltaTime * Speed); 
		}
    } 
}
