/*
 * Holds the hero panel's button container for HeroOutput to find and fill.
 */
using EVLARO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.GameMap;

namespace Worlds.Battle
{
    public class HeroPanelComps : MonoBehaviour
    {
        public Transform BtnList;
    }
}
