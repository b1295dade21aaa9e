/*
 * Tracks carts and goods that enter a trigger zone sized from Range. Each enter event looks up
 * CartBase and GoodBase on the other collider, adds a new one to Carts or Goods, and raises
 * OnCartEnter or OnGoodEnter, so one collider carrying both components fires both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle.Cart;
using Worlds.Battle.Good;

namespace Worlds.Battle.NightRaid
{
    public class NightRaidAlertComponent : MonoBehaviour
    {
        [Header("警戒范围内的马车")] public List<CartBase> Carts = new List<CartBase>();

        [Header("警戒范围内的物品")] public List<GoodBase> Goods = new List<GoodBase>();


        [SerializeField] private CapsuleCollider2D _capsuleCollider2D;

        [SerializeField] private float _range;

        public float Range
        {
            get => _range;
            // The capsule is slightly narrower than the diameter and squashed vertically: Range 5
            // gives a width of 5 × 2 × 0.94 = 9.4 and a height of 10 / EllipseCollider2D.W_H.
            set
            {
                _range = value;
                Vector2 vector2 = new Vector2(_range * 2f * 0.94f, _range * 2f / EllipseCollider2D.W_H);
                _capsuleCollider2D.size = vector2;
            }
        }

        public Action<CartBase> OnCartEnter;

        public Action<GoodBase> OnGoodEnter;


        private void OnTriggerEnter2D(Collider2D other)
        {
            CartEnter(other);
            GoodEnter(other);
        }

        private void CartEnter(Collider2D other)
        {
            CartBase cart = other.GetComponent<CartBase>();
            if (cart == null)
            {
                return;
            }

            // The list stays free of duplicates, but the callback below still fires on every
            // entry, including a re-entry of a cart already listed.
            if (!Carts.Contains(cart))
            {
                Carts.Add(cart);
            }

            OnCartEnter?.Invoke(cart);
        }

        private void GoodEnter(Collider2D other)
        {
            GoodBase good = other.GetComponent<GoodBase>();
            if (good == null)
            {
                return;
            }

            if (!Goods.Contains(good))
            {
                Goods.Add(good);
            }

            OnGoodEnter?.Invoke(good);
        }
    }
}
