/*
 * Reduces incoming damage by the SkillConfig.Damage1 fraction and flashes an effect at the hit
 * point. Hits without a skill component are not reduced, and neither are ranged hits from the side
 * that Rotate leaves open. OnLevelChange must run before any hit, because it creates the effect
 * copy that BeAttacked moves and shows.
 */
using System;
using EVLARO.Core;
using UnityEngine;
using Random = UnityEngine.Random;
using Spine;

namespace Worlds.Battle
{
    public class JianCiJiaKe : DirectedSkillComp
    {
        public GameObject Effect;

        private GameObject _effect;

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            // Each level change parents a new copy under the Spine controller, and _effect keeps
            // the latest one.
            _effect = GameObjectHelper.Copy(Effect, _body.SpineController.transform);
            _effect.transform.position = _body.GetAttackedPos();
            _effect.SetActive(false);
        }

        public override void BeAttacked(BulletAttackData attackData)
        {
            bool a = true;
            if(attackData.SkillComp == null)
            {
                a = false;
            }
            else if(attackData.SkillComp.Data.AttackType == SkillAttackType.FarCommonAttack || attackData.SkillComp.Data.AttackType == SkillAttackType.FarSkill)
            {
                Vector3 origin_point = attackData.StartPos;
                Vector3 defender_point = _body.transform.position;
                // When Rotate is above 180, ranged hits from origins to the right are not reduced;
                // otherwise, ranged hits from origins to the left are not reduced.
                if (_body.Rotate > 180f)
                {
                    if (origin_point.x > defender_point.x)
                    {
                        a = false;
                    }
                }
                else
                {
                    if (defender_point.x > origin_point.x)
                    {
                        a = false;
                    }
                }
            }
            if (a)
            {
                // For example, Damage1 0.3 turns Hurt 100 into 70.
                attackData.Hurt *= 1f - SkillConfig.Damage1;
                _effect.transform.position = _body.GetAttackedPos();
                // Deactivating before activating restarts the effect even while it is still
                // showing.
                _effect.SetActive(false);
                _effect.SetActive(true);
            }
            base.BeAttacked(attackData);
        }
    }
}
