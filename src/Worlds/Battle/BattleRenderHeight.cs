/*
 * Gives an object a sort weight from its RenderType tier and y position, and applies sibling order
 * when asked. Height turns the type into a tier number, and Weight combines tier and height on
 * screen. A caller can compare weights and then push the resulting index back through SetOrder.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using EVLARO.Core;
using EVLARO.Play;

namespace Worlds.Battle
{
    public class BattleRenderHeight : MonoBehaviour
    {

        private int Height
        {
            get {
                // Each read also writes the tier into the serialized height field. Types not
                // listed fall back to 1, the same as 最底层. 特殊塔 and 陆地单位 share tier 20.
                switch (RenderType)
                {
                    case RenderType.最底层:
                        height = 1;
                        break;
                    case RenderType.桥下兵:
                        height = 5;
                        break;
                    case RenderType.桥1:
                        height = 10;
                        break;
                    case RenderType.地上特效:
                        height = 15;
                        break;
                    case RenderType.特殊塔:
                        height = 20;
                        break;
                    case RenderType.陆地单位:
                        height = 20;
                        break;
                    case RenderType.树:
                        height = 21;
                        break;
                    case RenderType.塔上兵:
                        height = 25;
                        break;
                    case RenderType.飞行单位:
                        height = 30;
                        break;
                    case RenderType.特效:
                        height = 35;
                        break;
                    case RenderType.弹道:
                        height = 40;
                        break;
                    case RenderType.顶部桥:
                        height = 50;
                        break;
                    case RenderType.山洞隧道:
                        height = 60;
                        break;
                    case RenderType.飞行英雄:
                        height = 70;
                        break;
                    case RenderType.大表哥:
                        height = 71;
                        break;
                    case RenderType.毒雾:
                        height = 72;
                        break;
                    default:
                        height = 1;
                        break;
                }

                return height;
            }
        }

        [Header("Height不能为零")]
        [SerializeField]
        int height;

        [SerializeField]
        int SiblingIndex;


        public bool EnableSort = true;
        public RenderType RenderType;

        public int Weight
        {
            get
            {
                // Tier × 2000 minus the truncated y. A 陆地单位 (tier 20) at y = 150 gives 40000 − 150
                // = 39850, so within a tier a lower object weighs more. Tiers 20 and 21 are one
                // step, 2000, apart, so their order holds only while y values differ by less than
                // 2000.
                return Height * 2000 - (int)transform.position.y;
            }
        }


        public void SetOrder(int v)
        {
            // With EnableSort off the call does nothing, and SiblingIndex keeps its last value.
            if (EnableSort)
            {
                SiblingIndex = v;
                transform.SetSiblingIndex(v);
            }
        }
        public int GetOrder()
        {
            // Reads the live transform index, which can differ from the serialized SiblingIndex if
            // the siblings were reordered elsewhere.
            return transform.GetSiblingIndex();
        }

        public void Sort()
        {
            BattleWorld battleWorld = WorldBase.Current as BattleWorld;
            if (battleWorld == null) return;
            battleWorld.Terrain.GetComponentsInChildren<BattleRenderHeight>();
        }
    }
}
