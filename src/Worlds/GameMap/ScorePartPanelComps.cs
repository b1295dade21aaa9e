/*
 * Score panel references: List holds the entry slots filled for each page, and Page holds one
 * toggle per page.
 */
using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.GameMap
{
    public class ScorePartPanelComps : MonoBehaviour
    {
        public Button Close;
        public Transform List;
        public Transform Page;
        public PanelEffect_1 PanelEffect;
    }
}
