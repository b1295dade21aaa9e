/*
 * Fills a guard information card from a GuardConfig. Init passes the name, attack-speed, range and
 * detail texts through ToCL, loads the icon sprite from a path built from GuardId, and splits the
 * Power vector across two labels. It keeps no state beyond the labels it writes.
 */
using System;
using EVLARO.Core;
using LitJson;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityEngine.Networking;
using Object = System.Object;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Worlds.GameMap
{
    public class GuardViewComp : MonoBehaviour
    {
        public Text tName;
        public Text tPower_p;
        public Text tPower_m;
        public Text tSpeed;
        public Text tRange;
        public Text tContent;
        public Image Icon;
        public GameObject Power_P;
        public GameObject Power_M;
        public void Init(GuardConfig guardConfig)
        {
            tName.text = guardConfig.Name.ToCL();
            Icon.SetSpritePath($"ArtResources/Guard/Guard_{guardConfig.GuardId}.png");
            // Shows Power as an "x-y" range, so a Power of (3, 5) reads "3-5", while the next line
            // shows only the y part, "5".
            tPower_p.text = guardConfig.Power.x.ToString()+"-"+guardConfig.Power.y.ToString();
            tPower_m.text = guardConfig.Power.y.ToString();
            tSpeed.text = (EncyclopediaPart.AttackSpeedName(guardConfig.AttackSpeed)).ToCL();
            tRange.text = (EncyclopediaPart.RangeName(guardConfig.AttackRange)).ToCL();
            tContent.text = guardConfig.Detail.ToCL();
        }
    }

}
