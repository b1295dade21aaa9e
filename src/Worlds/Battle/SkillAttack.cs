/*
 * Sorts skill attack types into near and far groups and gives each type an order number.
 */
using System;
using System.Collections.Generic;

namespace Worlds.Battle
{
    public class SkillAttack
    {
        public static readonly List<SkillAttackType> NearAttackType = new List<SkillAttackType>() { SkillAttackType.NearCommonAttack, SkillAttackType.NearSkill };
        public static readonly List<SkillAttackType> FarAttackType = new List<SkillAttackType>() { SkillAttackType.FarCommonAttack, SkillAttackType.FarSkill };
        /// <summary>
        /// True only for NearCommonAttack and NearSkill.
        /// </summary>
        public static bool IsNearAttack(SkillAttackType skillAttackType)
        {
            return NearAttackType.Contains(skillAttackType);
        }

        /// <summary>
        /// Example: an ascending sort gives FarCommonAttack 1, NearCommonAttack 2, NearSkill 3,
        /// FarSkill 4, then Idle 90, Summon 100 and NightRaid 101. Unlisted types get 0 and sort
        /// before all of them.
        /// </summary>
        public static int GetOrder(SkillAttackType st)
        {
            switch (st)
            {
                case SkillAttackType.NearCommonAttack:
                    return 2;
                case SkillAttackType.FarCommonAttack:
                    return 1;
                case SkillAttackType.NearSkill:
                    return 3;
                case SkillAttackType.FarSkill:
                    return 4;
                case SkillAttackType.Idle:
                    return 90;
				case SkillAttackType.Summon:
					return 100;
				case SkillAttackType.NightRaid:
					return 101;

				default:
					return 0;
            }
        }
    }
}
