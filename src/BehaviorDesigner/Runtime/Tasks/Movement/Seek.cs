/*
 * Behavior-tree task that steers a NavMesh agent toward a GameObject's current position, or a
 * fixed position when no GameObject is set, and succeeds once it arrives.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskDescription("Seek the target specified using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}SeekIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=3")]
    public class Seek : NavMeshMovement
    {
        [Tooltip("The GameObject that the agent is seeking")]
        public SharedGameObject target;
        [Tooltip("If target is null then use the target position")]
        public SharedVector3 targetPosition;

        public override void OnStart()
        {
            base.OnStart();
            // Sets the first destination at task start so the agent is already moving before the
            // first update.
            SetDestination(Target());
        }

        // Seek the destination. Return success once the agent has reached the destination.
        // Return running if the agent hasn't reached the destination yet
        public override TaskStatus OnUpdate()
        {
            if (HasArrived()) {
                return TaskStatus.Success;
            }
            // Set again on every running tick so that a moving target GameObject is followed, not
            // just its starting position.
            SetDestination(Target());

            return TaskStatus.Running;
        }

        private Vector3 Target()
        {
            // A set GameObject wins over targetPosition; the vector is used only when the
            // GameObject value is null.
            return (target.Value != null) ? target.Value.transform.position : targetPosition.Value;
        }

        // Reset the public variables
        public override void OnReset()
        {
            base.OnReset();
            target = null;
            targetPosition = Vector3.zero;
        }
    }
}
