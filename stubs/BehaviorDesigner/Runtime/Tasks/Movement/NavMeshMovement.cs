// Stand-in for Behavior Designer's Movement Pack (Opsive): Movement and NavMeshMovement. Unity's
// NavMesh is not here: NavMeshMovement drives the owner's PolyNavAgent (the PolyNav stand-in), so
// SetDestination hands the point to the agent and HasArrived asks it.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    /// <summary>Base of the movement tasks: the pathfinding operations they use.</summary>
    public abstract class Movement : Action
    {
        protected abstract bool SetDestination(Vector3 destination);
        protected abstract void UpdateRotation(bool update);
        protected abstract bool HasArrived();
        protected abstract void Stop();
    }

    /// <summary>Movement on the owner's navigation agent.</summary>
    public abstract class NavMeshMovement : Movement
    {
        [Tooltip("The speed of the agent")]
        public SharedFloat speed = 10;
        [Tooltip("The angular speed of the agent")]
        public SharedFloat angularSpeed = 120;
        [Tooltip("The agent has arrived when the destination is less than the specified amount")]
        public SharedFloat arriveDistance = 0.2f;
        [Tooltip("Should the agent be stopped when the task ends?")]
        public SharedBool stopOnTaskEnd = true;
        [Tooltip("Should the agent rotate to face its movement?")]
        public SharedBool updateRotation = true;

        protected PolyNavAgent navMeshAgent;

        public override void OnAwake()
        {
            navMeshAgent = GetComponent<PolyNavAgent>();
        }

        /// <summary>Gives the agent the task's speed and rotation settings.</summary>
        public override void OnStart()
        {
            navMeshAgent.maxSpeed = speed.Value;
            navMeshAgent.rotateSpeed = angularSpeed.Value;
            UpdateRotation(updateRotation.Value);
        }

        protected override bool SetDestination(Vector3 destination)
        {
            return navMeshAgent.SetDestination(destination);
        }

        protected override void UpdateRotation(bool update)
        {
            navMeshAgent.rotateTransform = update;
        }

        /// <summary>True once the agent's remaining distance is within arriveDistance (no path left counts as arrived).</summary>
        protected override bool HasArrived()
        {
            return navMeshAgent.remainingDistance <= arriveDistance.Value;
        }

        protected override void Stop()
        {
            navMeshAgent.Stop();
        }

        public override void OnEnd()
        {
            if (stopOnTaskEnd.Value)
            {
                Stop();
            }
        }

        public override void OnBehaviorComplete()
        {
            Stop();
        }

        public override void OnReset()
        {
            speed = 10;
            angularSpeed = 120;
            arriveDistance = 0.2f;
            stopOnTaskEnd = true;
            updateRotation = true;
        }
    }
}
