/*
 * Implements a one-shot mine. Init prepares both visuals and shows the idle mine on the world's
 * GameReadyComplete message. The first soldier that passes the filters sets it off, and after a
 * short delay every filtered soldier within DamageRange takes Damage before the mine removes
 * itself. The same three filters apply to the triggering soldier and to the damaged ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle;
using Worlds.Battle.Bullet;

namespace Worlds.Battle
{
    public class Landmine : MonoBehaviour
    {
        public float Damage;
        public float DamageRange;
        public Faction[] Factions;
        public bool NoLife;
        public MovingType[] MovingType;

        public GameObject DiLei;
        public GameObject DiLeiExplode;
        /// <summary>
        /// Latched on the first valid trigger, so later entries during the blast cannot start a
        /// second explosion.
        /// </summary>
        private bool _isEnter;

        void Start()
        {
            gameObject.layer = Layers.Terrain;
        }

        public void Init()
        {
            DiLei.GetComponent<BulletDayNight>().Init();
            DiLeiExplode.GetComponent<BulletDayNight>().Init();

            var world = EVLARO.Play.WorldBase.Current as BattleWorld;

            world.Messenger.Add(BattleWorldMsgID.GameReadyComplete, onGameReadyComplete);
        }

        private void onGameReadyComplete(object obj)
        {
            DiLei.SetActive(true);
        }


        private void OnTriggerEnter2D(Collider2D other)
        {
            if (_isEnter)
                return;
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            if (soldier == null)
                return;
            // A null Factions or MovingType array means no filter on that property. Setting NoLife
            // lets soldiers whose first BaseHP entry is 0 pass.
            if (Factions != null && Array.IndexOf(Factions, soldier.Faction) == -1)
                return;
            if (!NoLife && soldier.Config.BaseHP[0] == 0)
                return;
            if (MovingType != null && Array.IndexOf(MovingType, soldier.MovingType) == -1)
                return;
            
            onEnter(soldier);
        }

        void onEnter(SoldierBase soldierBase)
        {
            _isEnter = true;
            StartCoroutine(boom());
        }

        IEnumerator boom()
        {
            DiLei.SetActive(false);
            DiLeiExplode.SetActive(true);
            // The visual swap happens at once, damage lands 0.15 s later, and the object is
            // destroyed 0.6 s after that. WaitForSeconds runs on scaled Unity time, not on world
            // time.
            yield return new WaitForSeconds(0.15f);
            attack();
            yield return new WaitForSeconds(0.6f);
            Destroy(gameObject);
        }

        void attack()
        {
            Collider2D[] results = Physics2D.OverlapCircleAll(transform.position, DamageRange);
            List<SoldierBase> list = new List<SoldierBase>();
            foreach (var item in results)
            {
                SoldierBase soldier = item.GetComponent<SoldierBase>();
                if (soldier == null)
                    continue;
                if (Factions != null && Array.IndexOf(Factions, soldier.Faction) == -1)
                    continue;
                if (!NoLife && soldier.Config.BaseHP[0] == 0)
                    continue;
                if (MovingType != null && Array.IndexOf(MovingType, soldier.MovingType) == -1)
                    continue;
                // A soldier with several colliders in range is returned once per collider, so this
                // check limits it to one hit.
                if (!list.Contains(soldier))
                    list.Add(soldier);
            }
            // One data object is reused: target, skill and the level 1 AirshipAttack config are
            // overwritten before each SkillAttack call.
            var data = new BulletAttackData();
            foreach (var item in list)
            {
                data.Target = item;
                data.Skill = SkillNames.AirshipAttack;
                data.SkillConfig = GlobalConfig.GetSkillConfig(SkillNames.AirshipAttack, 1);
                data.SkillAttack(Damage, false, false, false);
            }
        }
    }
}
