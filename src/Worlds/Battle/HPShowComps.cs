/*
 * Holds the template parents for HP bars; HPShowOutput picks one by faction and life level and
 * clones its first child.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
    public class HPShowComps : MonoBehaviour
    {
        public Transform Def_Defense;
        public Transform Def_Offense;
        public Transform Hero;
        public Transform Boss;
        public Transform Elite;
    }
}
