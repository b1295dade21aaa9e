using System;
using System.Collections.Generic;
using UnityEngine;
using PathNode = PolyNav2D.PathNode;

internal static class AStar
{
    /// <summary>
    /// Runs synchronously. The callback gets waypoints from start to end, or null when endNode is
    /// unreachable.
    /// </summary>
    public static void CalculatePath(PathNode startNode, PathNode endNode, List<PathNode> allNodes, Action<Vector2[]> callback)
    {
        Vector2[] wayPoints = Internal_CalculatePath(startNode, endNode, allNodes);
        callback(wayPoints);
    }

    /// <summary>
    /// Clean A* program
    /// </summary>
    static Vector2[] Internal_CalculatePath(PathNode startNode, PathNode endNode, List<PathNode> allNodes)
    {
        // Navigate from a start to endpoint by scouting connected nodes, first, and taking the shortest path present
        Heap<PathNode> openSet = new Heap<PathNode>(allNodes.Count);
        // A node is never added again once it is closed, and never while it is open, so a heap
        // sized to allNodes is enough.
        HashSet<PathNode> closedSet = new HashSet<PathNode>();
        bool isValidPath = false;
        openSet.Add(startNode);
        while (openSet.Count > 0)
        {
            PathNode currentNode = openSet.RemoveFirst();
            // Stopping when the goal leaves the heap, rather than when it is first seen, makes its
            // gCost final.
            if (currentNode == endNode) // This node has been expanded and checked against the closedSet, meaning a path is valid
            {
                isValidPath = true;
                break;
            }

            closedSet.Add(currentNode);
            List<int> _links = currentNode.links;
            for (int i = 0; i < _links.Count; i++)
            {
                PathNode neighbour = allNodes[_links[i]];
                if (closedSet.Contains(neighbour))
                    continue; // Skip to next run in loop

                float newMovementCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour);
                // The Contains test lets a node that is not yet open take the new cost, whatever
                // gCost it still holds.
                if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains(neighbour))
                {
                    neighbour.gCost = newMovementCostToNeighbour;
                    neighbour.hCost = GetDistance(neighbour, endNode);
                    neighbour.parent = currentNode;
                    if (!openSet.Contains(neighbour))
                    {
                        openSet.Add(neighbour);
                    }
                    else
                    {
                        openSet.UpdateItem(neighbour);
                    }
                }
            }
        }

        if (isValidPath) // This path will be valid if our last node processed is the correct destination.
        {
            List<Vector2> wayPoints = new List<Vector2>();
            PathNode currentNode = endNode;
            // Walks the parent links back from the goal. startNode's parent is never read.
            while (currentNode != startNode)
            {
                wayPoints.Add(currentNode.pos);
                currentNode = currentNode.parent;
            }
            wayPoints.Add(startNode.pos);
            wayPoints.Reverse();
            return wayPoints.ToArray();
        }

        // If this function hits this step, the path is invalid. Here you could do more to report errors, if wanted.
        return null;
    }

    /// <summary>
    /// Straight-line distance serves as both cost and estimate. It never overestimates, so the path
    /// found is shortest over the links.
    /// </summary>
    private static float GetDistance(PathNode a, PathNode b)
    {
        return (a.pos - b.pos).magnitude;
    }
}
