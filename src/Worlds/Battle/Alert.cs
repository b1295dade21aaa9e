/*
 * Watches an elliptical trigger area and reports soldiers entering or leaving it through the
 * OnEnter and OnExit callbacks. Range resizes the required EllipseCollider2D. Setting
 * AlertFactions also changes the object's physics layer. Entry is reported only for soldiers whose
 * faction and moving type both appear in the configured arrays.
 */
using EVLARO.Core;
using System;
using UnityEngine;

namespace Worlds.Battle
{
    [RequireComponent(typeof (EllipseCollider2D))]
    public class Alert : MonoBehaviour
    {
        public Action<SoldierBase> OnEnter;
        public Action<SoldierBase> OnExit;
        
        [SerializeField]
        private float _range;
        /// <summary>
        /// The ellipse is Range wide and Range / W_H tall, and SetPath rebuilds the collider shape.
        /// A range of 10 makes the ellipse 10 units wide, not 20.
        /// </summary>
        public float Range { get { return _range; }
            set
            {
                _range = value;
                _ellipseCollider2D.Width = _range;
                _ellipseCollider2D.Height = _range / EllipseCollider2D.W_H;
                _ellipseCollider2D.SetPath();
            }
        }

        [SerializeField]
        private EllipseCollider2D _ellipseCollider2D;

        [SerializeField]
        private Faction[] alertFactions;

        public Faction[] AlertFactions {
            get
            {
                return alertFactions;
            }
            set
            {
                // The layer is derived from the whole faction set, so this setter has to be used,
                // not the field, for the physics layer to match the factions.
                alertFactions = value;
                gameObject.layer = Layers.AlertFactions2Level(value);
            }
        }

        public MovingType[] AlertMovingState;

        private void Awake()
        {
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            if (soldier != null)
            {
                // If either filter array is null, no entry is reported for any soldier.
                if (this.AlertFactions != null && AlertMovingState != null)
                {
                    if (Array.IndexOf(this.AlertFactions, soldier.Faction) != -1 && Array.IndexOf(this.AlertMovingState, soldier.MovingType) != -1)
                    {
                        OnEnter?.Invoke(soldier);
                    }
                }
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            // Exit is reported for any soldier leaving the trigger, with no faction or
            // moving-state filter.
            SoldierBase soldier = other.GetComponent<SoldierBase>();
            if (soldier != null)
            {
                OnExit?.Invoke(soldier);
            }
        }
    } 
}
