/*
 * Tutorial hint tied to the single skill in the Skill field. Selecting that skill toggles the
 * hint: the first select hides it and shows CastHero, and the next select reverses that. Casting
 * the skill destroys both CastHero and the hint. Messages for other skills are ignored.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class Guide_NewSkill : MonoBehaviour
    {
        public GameObject CastHero;
        public Animator Animator;
        public SkillNames Skill;
        private BattleWorld _world;
        /// <summary>
        /// Flips on every Select message for Skill, so it tracks whether that skill is currently
        /// selected; it starts false.
        /// </summary>
        private bool _select;

        private void Awake()
        {
            _world = EVLARO.Play.WorldBase.Current as BattleWorld;
            _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Select, onPlayerSkill_Select);
            _world.Messenger.Add(BattleWorldMsgID.PlayerSkill_Cast, onPlayerSkill_Cast);
        }

        private void OnDestroy()
        {
            _world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Select, onPlayerSkill_Select);
            _world.Messenger.Remove(BattleWorldMsgID.PlayerSkill_Cast, onPlayerSkill_Cast);
        }

        private void onPlayerSkill_Select(object obj)
        {
            // The payload must be a boxed SkillNames, or the unboxing cast throws.
            var skillname = (SkillNames)obj;
            if (skillname == Skill)
            {
                _select = !_select;
                if (_select)
                {
                    Animator.SetTrigger("hide");
                    CastHero.SetActive(true);
                }
                else
                {
                    Animator.SetTrigger("show");
                    CastHero.SetActive(false);
                }
            }
        }

        private void onPlayerSkill_Cast(object obj)
        {
            var skillname = (SkillNames)obj;
            if (skillname == Skill)
            {
                Destroy(CastHero);
                Destroy(gameObject);
            }
        }
    }
}
