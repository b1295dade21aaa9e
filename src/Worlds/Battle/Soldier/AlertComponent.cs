/*
 * Tracks which soldiers are inside a soldier's elliptical alert trigger and reports their enters
 * and exits. With AutoAlert on, each enter runs the regular soldier check, the special-target
 * check and the tower check; soldiers passing IsTrigger are stored by SoldierIndex in Targets and
 * announced through OnEnter, while exits remove them and raise OnExit. Special targets are claimed
 * through the soldier's isBeUse flag and released on exit, and tower events fire only when
 * AlertTower is set.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle.Soldier
{
    public class AlertComponent : MonoBehaviour
    {
        [Header("警戒范围内的圣甲虫index集合")]
        [SerializeField]
        private List<int> specialTargets = new List<int>();

        [Header("警戒范围内的目标index集合")]
        [SerializeField]
        private List<int> targets = new List<int>();
        
        public List<int> SpecialTargets
        {
            get => specialTargets;
            set => specialTargets = value;
        }
        public List<int> Targets
        {
            get => targets;
            set => targets = value;
        }
        [Header("是否自动警戒")]
        public bool AutoAlert = true;

        [SerializeField]
        private float _range;

        [SerializeField]
        private EllipseCollider2D _ellipseCollider2D;

        [Header("集体警戒框")]
        public GroupAlearComp GroupAlear;

        public bool AlertTower;

        public float Range
        {
            get => _range;
            set
            {
                // Width takes Range itself and Height divides it by EllipseCollider2D.W_H; SetPath
                // must run after both so the collider shape is rebuilt: Range 4 gives width 4 and
                // height 4 / W_H.
                _range = value;
                _ellipseCollider2D.Width = _range;
                _ellipseCollider2D.Height = _range / EllipseCollider2D.W_H;
                _ellipseCollider2D.SetPath();
            }
        }

        #region Targets

        /// <summary>
        /// Accepts a soldier only if it exists, is not on a tower, has a nonzero first BaseHP
        /// entry, and its Faction and MovingType both appear in the alert arrays; with the defaults
        /// a flying Offensive soldier is rejected because only Walk is listed.
        /// </summary>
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

        /// <summary>
        /// Answers from the index list kept by the enter and exit handlers, not from positions, so
        /// it reflects the last trigger events.
        /// </summary>
        public bool InRange(SoldierBase target)
        {
            if (target == null)
            {
                return false;
            }
            return Targets.Contains(target.SoldierIndex);
        }

        #endregion

        #region Layer

        public MovingType[] AlertMovingTypes = new MovingType[] { MovingType.Walk };

        private SoldierBase soldier = null;
        /// <summary>
        /// Lazily resolved from the grandparent transform and cached; the lookup repeats while it
        /// stays null.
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

        public Faction[] AlertFactions
        {
            get => alertFactions;
            // Changing the factions also moves this object to the matching physics layer from
            // Layers.AlertFactions2Level.
            set
            {
                alertFactions = value;
                gameObject.layer = Layers.AlertFactions2Level(value);
            }
        }

        #endregion

        #region Action
        public Action<SoldierBase> OnEnter;

        public Action<TowerBase> OnTowerEnter;

        public Action<SoldierBase> OnSpecialSoldierEnter;

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!AutoAlert)
            {
                return;
            }
            SoldierEnter(other);
            SpecialSoldierEnter(other);
            TowerEnter(other);
        }

        private void SoldierEnter(Collider2D other)
        {
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            if (!IsTrigger(soldier))
            {
                return;
            }

            // Skipping known indices keeps Targets free of duplicates and stops OnEnter firing
            // twice for the same soldier.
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

        private void SpecialSoldierEnter(Collider2D other)
        {
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            if (soldier == null || soldier.IsOnTower || soldier.Config.BaseHP[0] == 0)
            {
                return;
            }

            if (AlertFactions == null || AlertMovingTypes == null)
            {
                return;
            }

            // This callback runs before the duplicate check and without the faction and
            // moving-type filters, so it fires on every enter of any soldier that passes the null,
            // tower and HP checks.
            OnSpecialSoldierEnter?.Invoke(soldier);

            if (specialTargets.Contains(soldier.SoldierIndex))
            {
                return;
            }

            // Only an alert whose parent carries Assimilate claims soldiers of the type named
            // here, and only while isBeUse is false; setting the flag reserves the soldier against
            // other claims.
            if(transform.parent?.GetComponent<Assimilate>() != null && "圣甲虫" == soldier.Config.SoldierType && soldier.isBeUse == false)
            {
                soldier.isBeUse = true;
                specialTargets.Add(soldier.SoldierIndex);
            }
        }

        public void Disable()
        {
            GetComponent<Collider2D>().enabled = false;
        }

        /// <summary>
        /// Unlike Disable, this also reactivates the GameObject, so it works after the object was
        /// switched off.
        /// </summary>
        public void Enable()
        {
            gameObject.SetActive(true);
            GetComponent<Collider2D>().enabled = true;
        }


        private void OnTriggerExit2D(Collider2D other)
        {
            // With AutoAlert off, exits are ignored as well, so Targets keeps whatever it held.
            if (!AutoAlert)
            {
                return;
            }
            SoldierExit(other);
            TowerExit(other);
        }

        public Action<SoldierBase> OnExit;

        public Action<TowerBase> OnTowerExit;

        private void SoldierExit(Collider2D other)
        {
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            if (soldier == null)
            {
                return;
            }

            // Exit runs no IsTrigger check: Remove is a no-op for an unlisted index, yet OnExit
            // still fires for every soldier leaving.
            targets.Remove(soldier.SoldierIndex);
            OnExit?.Invoke(soldier);

            // Only the component that claimed the soldier releases isBeUse, because the check
            // requires the index in its own specialTargets.
            if(specialTargets.Contains(soldier.SoldierIndex) && soldier.isBeUse == true)
            {
                soldier.isBeUse = false;
                specialTargets.Remove(soldier.SoldierIndex);
            }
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

        #endregion

        /// <summary>
        /// Tests the point against the ellipse shape, independent of the Targets list.
        /// </summary>
        public bool OverlapPoint(Vector2 p)
        {
            return _ellipseCollider2D.OverlapPoint(p);
        }
    }
}
