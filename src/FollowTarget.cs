/*
 * Sends the sibling PolyNavAgent to the target's current position every frame, so the agent keeps
 * chasing a moving target. When no target is set, the agent is left alone.
 */
using UnityEngine;

[RequireComponent(typeof(PolyNavAgent))]
public class FollowTarget : MonoBehaviour
{
    public Transform target;

    private PolyNavAgent _agent = null;

    private PolyNavAgent agent
    {
        get
        {
            if (_agent == null)
            {
                return _agent = GetComponent<PolyNavAgent>();
            }
            return _agent;
        }
    }

    void Update()
    {
        if (target != null)
        {
            agent.SetDestination(target.position);
        }
    }
}
