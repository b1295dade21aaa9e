/*
 * Serializable data for a Spine animation state graph: each node has an index, an animation state
 * and a loop flag, and each connection maps a state to the next node's index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle;

namespace EVLARO.Core.SpineAnimationCtrl
{
    [Serializable]
    public class SpineAnimNode
    {
        public int Index;
        public SoldierAnimState AnimState;
        public bool Loop;

        public List<SpineAnimConnection> Connections = new List<SpineAnimConnection>();
    }


    [Serializable]
    public class SpineAnimConnection
    {
        public SoldierAnimState Switch;
        public int NextIndex;
        public bool PlayEnd;
    }



}
