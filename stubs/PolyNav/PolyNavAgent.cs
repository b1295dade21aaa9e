// Stand-in for PolyNav (a 2D polygon pathfinding asset): PolyNavAgent, which moves its object along
// a path on the map. With no obstacle polygons known (the map art is missing), a path is the straight
// line to the goal: the agent moves toward it at maxSpeed each frame and reports arrival within
// stoppingDistance. GetPathAgent, GetClosePathAgent, IsCanMove and terrainType are the game's own
// additions to its copy of PolyNav, as its callers use them.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves this object to a destination on the map.</summary>
public class PolyNavAgent : MonoBehaviour
{
    public PolyNav2D map;
    public float maxSpeed = 3.5f;
    public float stoppingDistance = 0.1f;
    public bool rotateTransform;
    public float rotateSpeed = 350f;

    /// <summary>The terrain types (the game's TerrainType flags) this agent may cross.</summary>
    public Enum terrainType;

    private Action<bool> _reachedCallback;

    public event Action OnNavigationStarted;
    public event Action OnDestinationReached;
    public event Action OnDestinationInvalid;

    /// <summary>The goal of the current path.</summary>
    public Vector2 primeGoal { get; private set; }
    public bool hasPath { get; private set; }
    public Vector2 currentVelocity { get; private set; }

    /// <summary>The agent's world position in the plane.</summary>
    public Vector2 position => transform.position;

    /// <summary>Distance left along the path, 0 without one.</summary>
    public float remainingDistance => hasPath ? (primeGoal - position).magnitude : 0f;

    private PolyNav2D Map => map != null ? map : PolyNav2D.current;

    /// <summary>
    /// Starts moving to goal. An invalid goal calls callback(false) and OnDestinationInvalid; a goal
    /// within stoppingDistance calls callback(true) at once; otherwise callback(true) and
    /// OnDestinationReached follow on arrival.
    /// </summary>
    public bool SetDestination(Vector2 goal, Action<bool> callback = null)
    {
        PolyNav2D nav = Map;
        if (nav != null && !nav.PointIsValid(goal))
        {
            callback?.Invoke(false);
            OnDestinationInvalid?.Invoke();
            return false;
        }
        if ((goal - position).magnitude <= stoppingDistance)
        {
            callback?.Invoke(true);
            return true;
        }
        bool started = !hasPath;
        primeGoal = goal;
        hasPath = true;
        _reachedCallback = callback;
        if (started)
        {
            OnNavigationStarted?.Invoke();
        }
        return true;
    }

    /// <summary>Drops the path and stands still.</summary>
    public void Stop()
    {
        hasPath = false;
        _reachedCallback = null;
        currentVelocity = Vector2.zero;
    }

    /// <summary>The game's: a path (local positions) from this object to goal, or null when goal is not walkable.</summary>
    public List<Vector3> GetPathAgent(Vector2 goal)
    {
        PolyNav2D nav = Map;
        if (nav != null && !nav.PointIsValid(goal))
        {
            return null;
        }
        return new List<Vector3> { transform.localPosition, new Vector3(goal.x, goal.y, 0f) };
    }

    /// <summary>The game's: a path (local positions) from this object to the walkable point closest to goal.</summary>
    public List<Vector3> GetClosePathAgent(Vector2 goal)
    {
        PolyNav2D nav = Map;
        Vector2 end = nav == null ? goal : nav.GetClosestValid(goal);
        return new List<Vector3> { transform.localPosition, new Vector3(end.x, end.y, 0f) };
    }

    /// <summary>The game's: true when the point is NOT walkable (its callers negate it to ask "can move there").</summary>
    public bool IsCanMove(Vector2 point)
    {
        PolyNav2D nav = Map;
        return nav != null && !nav.PointIsValid(point);
    }

    private void Update()
    {
        if (!hasPath)
        {
            currentVelocity = Vector2.zero;
            return;
        }
        float dt = Time.deltaTime;
        Vector2 from = position;
        Vector2 toGoal = primeGoal - from;
        float distance = toGoal.magnitude;
        float step = Math.Min(maxSpeed * dt, distance);
        Vector2 to = distance > 0 ? from + toGoal * (step / distance) : from;
        currentVelocity = dt > 0 ? (to - from) / dt : Vector2.zero;
        Vector3 p = transform.position;
        transform.position = new Vector3(to.x, to.y, p.z);
        if (rotateTransform && currentVelocity.magnitude > 0)
        {
            float angle = (float)(Math.Atan2(currentVelocity.y, currentVelocity.x) * 180.0 / Math.PI) - 90f;
            Quaternion target = Quaternion.Euler(0f, 0f, angle);
            float turn = Quaternion.Angle(transform.rotation, target);
            transform.rotation = turn <= rotateSpeed * dt ? target : Quaternion.Slerp(transform.rotation, target, rotateSpeed * dt / turn);
        }
        if ((primeGoal - to).magnitude <= stoppingDistance)
        {
            Action<bool> callback = _reachedCallback;
            Stop();
            callback?.Invoke(true);
            OnDestinationReached?.Invoke();
        }
    }
}
