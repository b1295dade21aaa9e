/*
 * Story trigger that plays its own children when the player casts the chosen Skill. Casts of other
 * skills are ignored.
 */
using UnityEngine;
using EVLARO.Play;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class StoryModeStart_Skill : MonoBehaviour, IStoryModeStart
    {
        public SkillNames Skill;

        BattleWorld _world;

        public void Init(BattleWorld world)
        {
            _world = world;

            _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Cast, onPlayerSkill_Cast);
        }

        void OnDestroy()
        {
            _world?.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Cast, onPlayerSkill_Cast);
        }

        private void onPlayerSkill_Cast(object obj)
        {
            // The payload is unboxed as SkillNames, so PlayerSkill_Cast must carry that type.
            if ((SkillNames)obj == Skill)
            {
                _world.Part<StoryModePart>().PlayStroyMode(transform);
            }
        }
    }
}
