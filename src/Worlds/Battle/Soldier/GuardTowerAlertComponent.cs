/*
 * Alert zone for a guard tower built on a capsule trigger, watching walking and flying soldiers by
 * default. Entering soldiers that pass IsTrigger go into Targets and raise OnEnter, and exits
 * remove them and raise OnExit. IsTrigger also reports heroes through HasHero and OnHeroEnter, and
 * reports soldiers of the night type checked there through OnNightSoliderEnter while keeping them
 * out of Targets; SoldierExit mirrors both.
 */
using System.Collections.Generic;
using EVLARO.Core;
using Spine;
using UnityEngine;

namespace Worlds.Battle.Soldier
{
    public class GuardTowerAlertComponent : MonoBehaviour
    {
        public MovingType[] AlertMovingTypes = new MovingType[] { MovingType.Walk, MovingType.Fly };

        [Header("警戒范围内的目标index集合")]
        [SerializeField]
        private List<int> targets = new List<int>();
        
        public List<int> Targets
        {
            get => targets;
            set => targets = value;
        }
        [Header("是否自动警戒")]
        public bool AutoAlert = true;

        [SerializeField] private float _range;

        [SerializeField] private CapsuleCollider2D _capsuleCollider2D;

        public float Range
        {
            get => _range;
            set
            {
                _range = value;
                // Same sizing as the night raid zone: Range 5 gives 9.4 wide and 10 /
                // EllipseCollider2D.W_H high.
                Vector2 vector2 = new Vector2(_range * 2f * 0.94f, _range * 2f / EllipseCollider2D.W_H);
                _capsuleCollider2D.size = vector2;
            }
        }



        private bool IsTrigger(SoldierBase target)
        {
            if (target == null
                || target.IsOnTower
                || target.Config.BaseHP[0] == 0)
            {
                return false;
            }

            if (AlertFactions == null || AlertMovingTypes == null)
            {
                return false;
            }

            // Hero detection runs before the faction and moving-type checks, so OnHeroEnter fires
            // for a hero of any faction that passes the null, tower and HP checks, even when
            // IsTrigger then returns false.
            if (GlobalConfig.HeroConfigs.ContainsKey(target.Config.SoldierType))
            {
                HasHero = true;
                OnHeroEnter?.Invoke();
            }

            // SoldierEnter does not add this type to Targets: the callback fires and the method
            // returns false before the faction filters.
            if(target.Config.SoldierType=="夜战怪")
            {
                OnNightSoliderEnter?.Invoke(target);
                return false;
            }

            if (System.Array.IndexOf(AlertFactions, target.Faction) == -1)
            {
                return false;
            }

            if (System.Array.IndexOf(AlertMovingTypes, target.MovingType) == -1)
            {
                return false;
            }

            return true;
        }

        public bool InRange(SoldierBase target)
        {
            if (target == null)
            {
                return false;
            }
            // Membership in Targets, which the trigger handlers update.
            return Targets.Contains(target.SoldierIndex);
        }

        private SoldierBase soldier = null;
        /// <summary>
        /// Resolved lazily from the grandparent transform and cached once found.
        /// </summary>
        private SoldierBase Soldier
        {
            get
            {
                if (soldier == null)
                {
                    soldier = transform.parent?.parent?.GetComponent<SoldierBase>();
                }
                return soldier;
            }
        }

        [SerializeField]
        private Faction[] alertFactions = new Faction[] { Faction.Offensive };

        public System.Action<SoldierBase> OnEnter;
        public System.Action<TowerBase> OnTowerEnter;
        public System.Action OnHeroEnter;
        public System.Action<SoldierBase> OnNightSoliderEnter;

        public Faction[] AlertFactions
        {
            get => alertFactions;
            set
            {
                alertFactions = value;
                // The setter also switches this object's physics layer to match the new factions.
                gameObject.layer = Layers.AlertFactions2Level(value);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!AutoAlert)
            {
                return;
            }
            SoldierEnter(other);
            TowerEnter(other);
        }

        private void SoldierEnter(Collider2D other)
        {
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            if (!IsTrigger(soldier))
            {
                return;
            }

            // The duplicate check stops OnEnter firing twice for one soldier.
            if (targets.Contains(soldier.SoldierIndex))
            {
                return;
            }

            targets.Add(soldier.SoldierIndex);
            OnEnter?.Invoke(soldier);
        }

        private void TowerEnter(Collider2D other)
        {
            if (!AlertTower)
            {
                return;
            }

            TowerBase tower = other.GetComponent<TowerBase>();
            if (tower == null)
            {
                return;
            }

            OnTowerEnter?.Invoke(tower);
        }

        public void Disable()
        {
            GetComponent<Collider2D>().enabled = false;
        }

        public void Enable()
        {
            // Also reactivates the GameObject, which Disable leaves alone.
            gameObject.SetActive(true);
            GetComponent<Collider2D>().enabled = true;
        }


        private void OnTriggerExit2D(Collider2D other)
        {
            // Exits are ignored with AutoAlert off, so Targets keeps its contents.
            if (!AutoAlert)
            {
                return;
            }
            SoldierExit(other);
            TowerExit(other);
        }

        public System.Action<SoldierBase> OnExit;
        public System.Action<TowerBase> OnTowerExit;
        public System.Action OnHeroExit;

        public System.Action<SoldierBase> OnNightSoliderExit;
        private void SoldierExit(Collider2D other)
        {
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            if (soldier == null)
            {
                return;
            }

            // Heroes that are not targets return early on exit; a hero that became a target is
            // removed from Targets below.
            if (GlobalConfig.HeroConfigs.ContainsKey(soldier.Config.SoldierType))
            {
                HasHero = false;
                OnHeroExit?.Invoke();
                if (!targets.Contains(soldier.SoldierIndex))
                {
                    return;
                }
            }

            // Night-type soldiers were not added on entry, so exit only raises their callback.
            if (soldier.Config.SoldierType == "夜战怪")
            {
                OnNightSoliderExit?.Invoke(soldier);
                return;
            }
            // Remove is a no-op for an unlisted index, but OnExit still fires for any other
            // soldier that leaves.
            targets.Remove(soldier.SoldierIndex);
            OnExit?.Invoke(soldier);
        }

        private void TowerExit(Collider2D other)
        {
            if (!AlertTower)
            {
                return;
            }
            TowerBase tower = other.GetComponent<TowerBase>();
            if (tower == null)
            {
                return;
            }

            OnTowerExit?.Invoke(tower);
        }

        /// <summary>
        /// Set true when IsTrigger sees a hero enter and false when SoldierExit sees a hero leave.
        /// </summary>
        public bool HasHero;
        /// <summary>
        /// Gates both tower handlers; while false, towers entering or leaving raise nothing.
        /// </summary>
        public bool AlertTower;
    }
}
