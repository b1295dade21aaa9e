/*
 * Moves the sibling PolyNavAgent through WPoints in order and wraps back to the first. Reaching a
 * point and getting an invalid destination both advance to the next one, so an unreachable point
 * is skipped. The first move is made one second after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PolyNavAgent))]
public class PatrolWaypoints : MonoBehaviour
{
    public List<Vector2> WPoints = new List<Vector2>();
    private int currentIndex = -1;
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

    void OnEnable()
    {
        // Paired with the removals in OnDisable, so a disabled patroller stops advancing.
        agent.OnDestinationReached += MoveNext;
        agent.OnDestinationInvalid += MoveNext;
    }

    void OnDisable()
    {
        agent.OnDestinationReached -= MoveNext;
        agent.OnDestinationInvalid -= MoveNext;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f); // Wait to make sure map has been generated
        if (WPoints.Count > 0)
        {
            MoveNext();
        }
    }

    void MoveNext()
    {
        // Repeat wraps the index: with 3 points, index 2 advances to 0. The starting value of -1
        // makes the first call pick point 0.
        currentIndex = (int)Mathf.Repeat(currentIndex + 1, WPoints.Count);
        agent.SetDestination(WPoints[currentIndex]);
    }

    void OnDrawGizmosSelected()
    {
        for (int i = 0; i < WPoints.Count; i++)
        {
            Gizmos.DrawSphere(WPoints[i], 0.1f);
        }
    }
}
