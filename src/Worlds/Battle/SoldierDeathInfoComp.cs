/*
 * Plain data component with no logic. It records a soldier and details of its death, such as type,
 * corpse state and killing skill.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;

namespace Worlds.Battle
{
    public class SoldierDeathInfoComp : MonoBehaviour
    {
        public SoldierBase soldier;
        public DeathType Type;
        public int OrinigIndex;
        public bool AnimPlayEnd;
        public bool DestroyObj;
        public CorpseState CorpseState;
        public SkillNames KillSkill;
    }


}
