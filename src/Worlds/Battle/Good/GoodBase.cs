/*
 * Represents an item that belongs to a soldier. Init picks a random GoodType and loads its icon
 * prefab before returning. Assigning Soldier pins the item to that soldier's Spine skeleton
 * through the bone follower. ShowOnSolderHead shows it riding on the unit, and ShowOnGround drops
 * it at a position and marks it robbable. Take records each request to carry it as a queued
 * RobGood.
 */
using UnityEngine;
using System.Collections.Generic;
using EVLARO.Play;
using System;
using EVLARO.Core;
using Worlds.Battle.NightRaid;
using Spine;
using Spine.Unity;
using System.Linq;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle.Good
{
    [Serializable]
    public class GoodBase : MonoBehaviour
    {
        public Spine.Unity.BoneFollowerGraphic boneFollower;
        public CapsuleCollider2D Collider;
        public int Index;
        public bool CanRob = false;
        private BattleWorld _world;
        public float IconSize = 64;
        public float IconZoom = 0.6f;
        public Transform IconTrs;

        /// <summary>
        /// 所属单位
        /// </summary>
        private SoldierBase soldier;
        /// <summary>
        /// Assigning a non-null soldier rebinds the bone follower to that soldier's skeleton
        /// graphic and follows the bone named Hit, ignoring its rotation and flip so the item stays
        /// upright; null only clears the field.
        /// </summary>
        public SoldierBase Soldier
        {
            get
            {
                return soldier;
            }
            set
            {
                soldier = value;
                
                if (soldier != null)
                {
                    boneFollower.SkeletonGraphic = soldier.SpineController.Graphic;
                    if (boneFollower.SkeletonGraphic.Skeleton.FindBone("Hit") != null)
                    {
                        boneFollower.boneName = "Hit";
                    }
                    else
                    {
                        boneFollower.boneName = "Hit";
                    }
                    boneFollower.followBoneRotation = false;
                    boneFollower.followSkeletonFlip = false;
                }
            }
        }

        public void Init()
        {
            _world = WorldBase.Current as BattleWorld;
            List<GoodType> enumList = new List<GoodType>();
            foreach (GoodType goodType in Enum.GetValues(typeof(GoodType)))
            {
                enumList.Add(goodType);
            }

            // Each enum value is equally likely, and its integer value forms the icon key, e.g. a
            // type with value 3 loads Battle/Comp/GoodIcon/3.prefab.
            int v = UnityEngine.Random.Range(0, enumList.Count);
            GoodType = enumList[v];

            // WaitForCompletion blocks until the icon exists under IconTrs, so goodIcon is ready
            // for the Show methods as soon as Init returns.
            var iconObj = Addressables.InstantiateAsync($"Battle/Comp/GoodIcon/{(int)GoodType}.prefab", IconTrs, false, true).WaitForCompletion();
            goodIcon = iconObj.GetComponent<GoodIcon>();
        }

        public void ShowOnSolderHead()
        {
            // While riding on a soldier the item cannot be robbed; the render-height component is
            // added on first use and sorted as a ground unit.
            CanRob = false;
            goodIcon.ShowOnSolderHead();
            gameObject.SetActive(true);
            boneFollower.enabled = true;
            if (renderHeight == null)
            {
                renderHeight = gameObject.AddComponent<BattleRenderHeight>();
            }
            renderHeight.RenderType = RenderType.陆地单位;
            renderHeight.EnableSort = true;
        }

        public void ShowOnGround(Vector3 pos)
        {
            // The item is placed two units below the given point, detached from the bone and drawn
            // as a ground effect. It relies on renderHeight, which ShowOnSolderHead creates when
            // it is missing.
            transform.position = pos - new Vector3(0, 2, 0);
            goodIcon.ShowOnGround();
            boneFollower.enabled = false;
            renderHeight.RenderType = RenderType.地上特效;
            CanRob = true;
        }

        private List<RobGood> takeQueue = new List<RobGood>();

        private RobGood curRob;

        /// <summary>
        /// Each call takes a fresh ID from the shared RobGood counter and is appended to takeQueue.
        /// </summary>
        public RobGood Take(SoldierBase soldier, Action<RobGood> callback)
        {
            RobGood robGood = new RobGood();
            robGood.ID = RobGood.IncreaseID++;
            robGood.TargetGood = this;
            robGood.Soldier = soldier;
            robGood.Callback = callback;
            takeQueue.Add(robGood);

            return robGood;
        }

        private GoodIcon goodIcon;

        public BattleRenderHeight renderHeight;

        /// <summary>
        /// 物品类别，决定了能做什么，<see cref="GoodType"/>
        /// </summary>
        public GoodType GoodType { get; private set; }

        public Vector3 TargetCartStandPoint;//搬运玩家车的终点
    }
}
