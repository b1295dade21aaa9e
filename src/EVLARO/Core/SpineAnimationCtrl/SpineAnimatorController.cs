/*
 * Stores an editable graph of animation nodes as a ScriptableObject asset. Nodes and NodePos are
 * parallel lists that share indices, each node's Index equals its list position, and connections
 * refer to their targets by Index. Adding appends to both lists. Removing deletes from both and
 * renumbers so that indices stay dense.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVLARO.Core.SpineAnimationCtrl
{
    [CreateAssetMenu()]
    public class SpineAnimatorController : ScriptableObject
    {
        /// <summary>
        /// 动作节点集合
        /// </summary>
        public List<SpineAnimNode> Nodes = new List<SpineAnimNode>()
        {
            new SpineAnimNode()
            {
                // This default node at index 0 pairs with the single default entry in NodePos.
                Index = 0
            }
        };

        /// <summary>
        /// 动作节点位置集合
        /// </summary>
        public List<Vector2> NodePos = new List<Vector2>()
        {
            new Vector2(300f, 300f)
        };

        /// <summary>
        /// 删除节点, 仅剩一个节点时不可删除 
        /// </summary>
        /// <param name="index"></param>
        public bool Remove(int index)
        {
            // index must be below Nodes.Count. For example, removing node 1 from nodes 0 to 3
            // drops every link to 1, turns the old node 2 into 1 and the old node 3 into 2, and
            // lowers links to those two by one.
            if (Nodes.Count == 1)
            {
                return false;
            }
            if (index < 0)
            {
                return false;
            }
            Nodes.RemoveAt(index);
            NodePos.RemoveAt(index);
            var length = Nodes.Count;
            // Indices are renumbered to list positions, and connections' NextIndex values are
            // updated to match.
            for (int i = 0; i < length; i++)
            {
                Nodes[i].Index = i;
                var connections = Nodes[i].Connections;
                connections.RemoveAll(c => c.NextIndex == index);
                foreach (var connection in connections)
                {
                    if (connection.NextIndex > index)
                    {
                        connection.NextIndex--;
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="pos"></param>
        public void AddNode(Vector2 pos)
        {
            Nodes.Add(new SpineAnimNode()
            {
                Index = Nodes.Count
            });
            NodePos.Add(pos);
        }

        /// <summary>
        /// 删除连线
        /// </summary>
        /// <param name="line">x是开始节点id,y是结束节点连的线</param>
        public bool RemoveConnectLine(Vector2Int line)
        {
            // Removes every link from the node whose Index is line.x to target line.y, stopping at
            // the first node that had such a link. Returns false when none existed.
            foreach (var node in Nodes)
            {
                if (node.Index == line.x)
                {
                    if (node.Connections.RemoveAll(l => l.NextIndex == line.y) > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// 添加连线
        /// </summary>
        /// <param name="startNode"></param>
        /// <param name="nextNode"></param>
        public void AddConnectLine(SpineAnimNode startNode, SpineAnimNode nextNode)
        {
            // Skips a target that is already linked, so each node has at most one connection per
            // target. Switch copies the target's state when the link is made and is not updated if
            // that state changes later.
            if (startNode.Connections.Exists(c => c.NextIndex == nextNode.Index) == false)
            {
                startNode.Connections.Add(new SpineAnimConnection()
                {
                    NextIndex = nextNode.Index,
                    Switch = nextNode.AnimState
                });
            }
        }
        
    }
}
