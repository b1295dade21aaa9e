/*
 * A MonoBehaviour whose only content is the public Item reference, which Unity serializes so it
 * can be assigned in the editor.
 */
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// Boss血条
    /// </summary>
    public class BossBloodStripComps : MonoBehaviour
    {
        public BossBloodStripItemComp Item;
    }
}
