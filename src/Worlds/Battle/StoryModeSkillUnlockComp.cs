/*
 * Story step that broadcasts StoryMode_UnlockSkill with its Skill when activated. MoveNext is
 * always false, so the step finishes at once and the sequence moves on.
 */
using EVLARO.Play;
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModeSkillUnlockComp : MonoBehaviour, IStoryModeItem
    {
        public SkillNames Skill;

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {

        }

        void OnEnable()
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            world.Messenger.Broadcast(BattleWorldMsgID.StoryMode_UnlockSkill, Skill);
        }
    }
}
