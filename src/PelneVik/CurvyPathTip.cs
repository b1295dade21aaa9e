using System.Collections.Generic;
using UnityEngine;

namespace PelneVik
{
    /// <summary>
    /// One route under SoldierRoadManager: the soldier lines that take it, its road, its paths,
    /// the layer its arrows draw on and where its dispatch marker sits.
    /// </summary>
    public class CurvyPathTip : MonoBehaviour
    {
        /// <summary>
        /// 道路编号
        /// </summary>
        public int RoadId;

        /// <summary>
        /// 使用这条路线的兵的路线编号
        /// </summary>
        public List<int> Lines = new List<int>();

        /// <summary>
        /// 路线本身，以及前一段、后一段（可为空）
        /// </summary>
        public CurvyPath curvyPath;
        public CurvyPath LastPath;
        public CurvyPath NextPath;

        /// <summary>
        /// 出兵提示箭头的层级
        /// </summary>
        public RenderType terrain;

        /// <summary>
        /// False keeps the dispatch marker nearly transparent.
        /// </summary>
        public bool IsShowSoldier = true;

        /// <summary>
        /// Distance of the dispatch marker along the path; 0 keeps the default.
        /// </summary>
        public float TanMaShowPos;

        /// <summary>
        /// Markers with the same index share one spot and are spread apart by tanMaType.
        /// </summary>
        public int TanMaIndex;
        public TanMaType tanMaType;

        /// <summary>
        /// True when the soldier line takes this route.
        /// </summary>
        public bool GetLine(int soldierLine)
        {
            return Lines.Contains(soldierLine);
        }
    }
}
