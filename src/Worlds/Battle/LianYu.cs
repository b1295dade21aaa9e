/*
 * Drives a tower-mounted summon skill guarded by the tower behaviour's isPutShenghuo flag.
 * LogicRun sets the flag, queues the tower's own Spine sequence and walks the body through Ready,
 * Charge and Cast. The Cast animation's SkillAttack frame event places an explosion effect at each
 * numbered skill bone that lies over a configured terrain type, plus one buff area at the tower.
 * Spawned objects are kept in a list so that OnLevelChange can refresh their buff ids and
 * OnDisable can destroy them.
 */
using System;
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class LianYu : DirectedSkillComp
    {
        public GameObject ExplodePrefab, ExplodePrefab_Mid;
        private System.Collections.Generic.List<GameObject> CombustionGameObjects = new System.Collections.Generic.List<GameObject>();
        /// <summary>
        /// Set in OnLevelChange. CanRun, LogicRun and OnDisable all dereference it, so they depend
        /// on a level change having happened first.
        /// </summary>
        private ArtilleryTower5Behaviour towerBehaviour;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.TriggerOnNoEnemy = true;
            Data.AttackType = SkillAttackType.Summon;
        }
        public override void OnLevelChange()
        {
            base.OnLevelChange();
            this.towerBehaviour = _body.TowerBase.TowerBehaviour as ArtilleryTower5Behaviour;
            // Copies without a BuffArea component are skipped; the rest get the current level's
            // buff ids.
            for (int i = 0; i < CombustionGameObjects.Count; i++)
            {
                BuffArea comp = CombustionGameObjects[i].GetComponent<BuffArea>();

                if (comp != null)
                {
                    System.Collections.Generic.List<int> falsted = SkillConfig.BuffId;
                    comp.BuffIds = falsted.ToArray();
                }
            }
        }

        public override bool CanRun()
        {
            // Within this class only OnDisable clears the flag, so after one cast the skill stays
            // blocked until the component is disabled.
            return !towerBehaviour.isPutShenghuo;
        }

        public override void LogicRun()
        {
            if (!towerBehaviour.isPutShenghuo)
            {
                towerBehaviour.isPutShenghuo = true;
                PlayTowerAnimat();
                PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge, false);
            }
        }

        private void PlayTowerAnimat()
        {
            
            EVLARO.Core.MonoSingleton<EVLARO.Core.AudioManagerSource>.I.PlayAsync($"SFX_Skill{(int)ID}_01");
            // The animations are queued on track 0 in the order Ready, Charge, Cast, Finish, then
            // looping Normal. A delay of 0 chains each one after the previous ends, and Finish_S
            // is queued with a delay of 2.
            _body.TowerBase.MainSpine.AnimationState.SetAnimation(0, "2096_1/Ready_S", false);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "2096_1/Charge_S", false, 0);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "2096_1/Cast_S", false, 0);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "2096_1/Finish_S", false, 2);
            _body.TowerBase.MainSpine.AnimationState.AddAnimation(0, "Normal", true, 0f);
        }

        private void OnDisable()
        {
            // Clearing the flag lets the skill run again once the component is re-enabled, and the
            // spawned effects are destroyed along with it.
            towerBehaviour.isPutShenghuo = false;
            DestroyCombust();
        }


        private void Charge(SoldierAnimState state)
        {
            PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast, false);
        }

        private void Cast(SoldierAnimState state)
        {
            _body.SpineController.OnFrameEvent = onFrameEvent;
            PlayAnima(SoldierAnimState.DirectedSkill_Cast, onAnimPlayEnd, false);
        }

        void onFrameEvent(SpineAnimFrameEventName obj, SkillNames id)
        {
            if (obj == SpineAnimFrameEventName.SkillAttack)
            {
                PlayAnim();
            }
        }

        private void onAnimPlayEnd(SoldierAnimState obj)
        {
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }

        private void PlayAnim()
        {
            var boomRadius = this.SkillConfig.DamageRange;

            // Bones SkillBone_1 to SkillBone_13 are probed. The index is also passed on, to pick
            // the matching child of the copied effect.
            for (int index = 1; index <= 13; index++)
            {
                var position = SpineHelper.GetBonePoint(_body.TowerBase.MainSpine.Skeleton, $"SkillBone_{index}") + _body.TowerBase.MainSpine.transform.position;

                // A zero direction makes the cast return the colliders lying at the point itself.
                var hitInfos = Physics2D.RaycastAll(position, Vector3.zero);

                // A bone qualifies when any hit collider has an ITerrainType whose terrain type
                // appears in ThrSkillTag; bones over other ground get no effect.
                if (Array.Exists(hitInfos, h => h.collider.GetComponent<ITerrainType>() != null && Array.IndexOf(SkillConfig.ThrSkillTag, h.collider.GetComponent<ITerrainType>().GetTerrainType()) != -1))
                {
                    combustionCreate(position, boomRadius, new Faction[] { Faction.Offensive }, false, index);
                }
            }
            // The tower-centre copy is the only one built with isZero true, so it alone gets the
            // buff-area setup below.
            combustionCreate(_body.TowerBase.transform.position, boomRadius, new Faction[] { Faction.Offensive }, true);
        }

        private void combustionCreate(Vector3 point, float boomRadius, Faction[] alearFaction, bool isZero = false, int i = 0)
        {
            var copyObj = isZero ? GameObjectHelper.Copy(this.ExplodePrefab_Mid, _world.Terrain.transform) : GameObjectHelper.Copy(this.ExplodePrefab, _world.Terrain.transform);
            CombustionGameObjects.Add(copyObj);
            var calTrans = copyObj.transform;
            calTrans.SetAsFirstSibling();
            calTrans.position = point;
            calTrans.GetComponent<BulletDayNight>()?.Init(); ;
            if (!isZero)
            {
                // Bone copies only enable child i - 1 of BulletDayNight.Current (SkillBone_3 shows
                // child 2) and return without any buff setup.
                copyObj.GetComponent<BulletDayNight>().Current.GetChild(i - 1).gameObject.SetActive(true);
                return;
            }

            var calBuff = this.SkillConfig.BuffId;
            var cali2DC = calTrans.GetComponent<CapsuleCollider2D>();
            var cal2D = cali2DC.GetComponent<BuffArea>();
            cal2D.BuffIds = calBuff.ToArray();
            cal2D.Factions = alearFaction;
            cal2D.FromSoldier = _body;
            cal2D.FromSoldierSkill = SkillNames.LianYu;
            cal2D.NoLife = false;
            cal2D.MovingType = new MovingType[] { MovingType.Walk };
            cal2D.transform.position = point;
            // Both axes are divided by localScale.x so that the collider spans a world width of 2
            // × boomRadius; the height is further divided by EllipseCollider2D.W_H. Example:
            // radius 100 and scale 2 give width 100 and height 100 / W_H.
            var size = new Vector2((boomRadius * 2.0f) / calTrans.localScale.x, (boomRadius * 2.0f) / calTrans.localScale.x / EllipseCollider2D.W_H);
            cali2DC.size = size;
        }

        private void DestroyCombust()
        {
            foreach (var item in CombustionGameObjects)
            {
                GameObject.Destroy(item);
            }
            CombustionGameObjects = new System.Collections.Generic.List<GameObject>();
        }
    }
}
