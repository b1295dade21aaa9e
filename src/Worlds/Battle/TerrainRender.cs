/*
 * Re-sorts the drawing order of BattleRenderHeight children whenever more than 0.2 s of frame time
 * has built up. Items with sorting enabled are ordered by ascending Weight and given consecutive
 * orders from 200, so weights 5, 1 and 3 get 202, 200 and 201. ResetRenderOrder can also take one
 * item from outside this hierarchy.
 */
using EVLARO.Core;
using System.Collections.Generic;
using UnityEngine;
using Worlds.Battle;

namespace Worlds.Battle
{
    public class TerrainRender : MonoBehaviour
    {
        float totalTime = 0f;
        private bool inSort = false;
        public void ResetRenderOrder(BattleRenderHeight bh = null)
        {
            var list = new List<BattleRenderHeight>(transform.GetComponentsInChildren<BattleRenderHeight>());
            if (bh != null && !list.Contains(bh))
                list.Add(bh);
            list = list.FindAll(c => c.EnableSort);
            // List.Sort is not stable, so items with equal Weight can swap orders between passes.
            list.Sort((a, b) => a.Weight - b.Weight);
            var startOrder = 200;
            foreach (var item in list)
            {
                item.SetOrder(startOrder);
                startOrder++;
            }
        }

        void Update()
        {
            if (inSort)
                return;
            totalTime += Time.deltaTime;
            if (totalTime > 0.2f)
            {
                inSort = true;
                ResetRenderOrder();
                totalTime = 0f;
                inSort = false;
            }
        }
    }
}
