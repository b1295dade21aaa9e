/*
 * Shows a clickable marker for sending troops down one battle path. Init places it at a predicted
 * point ahead of the path start, points its arrow back toward that start, and picks a Spine
 * "Arise" clip from the arrow's angle. It stores that direction in aniType so HideAnimation can
 * play the matching "Farewell" clip and deactivate the object when the clip ends. While Data is
 * set, Update drives the countdown fill from the SoldierBuilderManager timer. Pointer events and
 * position-operate messages go through the BattleWorld messenger.
 */
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using PelneVik;

namespace Worlds.Battle
{
    /// <summary>
    /// Payload for one marker: the path index it belongs to and soldier counts keyed by string.
    /// </summary>
    public class SendTroopsData
    {
        public int PathID;
        public Dictionary<string,int > Soldiers = new Dictionary<string, int>();
    }
    public class SendTroopsPartPanelComp  : MonoBehaviour, IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler
    {
        public Image Downcount;
        public Transform Arrow;
        public SendTroopsData Data;

        public GameObject Select;
        public SkeletonGraphic skeletonGraphicTM;
        private AniType aniType;
        public CurvyPathTip PathTip;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Pointer id -2 is the right mouse button in Unity's input module, so right clicks are
            // ignored.
            if(eventData.pointerId == -2)
                return;
   
            var world = WorldBase.Current as BattleWorld;
            // Clear and HideAnimation null Data, so a marker that is already leaving no longer
            // starts a build when clicked.
            if (Data!=null)
            {
                world.Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_Start, transform.position);
            }

                
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            (WorldBase.Current as BattleWorld).Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_ShowTip,this);
            Select.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            (WorldBase.Current as BattleWorld).Messenger.Broadcast(BattleWorldMsgID.SoldierBuilder_HideTip, null);
            Select.SetActive(false);
        }

        internal void Init(SendTroopsData data)
        {
            skeletonGraphicTM.Initialize(true);
            // Removes any Complete handler left by an earlier HideAnimation, so a reused marker is
            // not deactivated when its new Arise clip finishes.
            skeletonGraphicTM.AnimationState.Complete -= HandleEvent;
            Data = data;
            BattleWorld world = WorldBase.Current as BattleWorld;
            if (world.Terrain.soldierRoadManager != null)
            {
                PathTip = world.Terrain.soldierRoadManager.GetCurvyPathTip(data.PathID);
            
                // Paths that hide soldiers keep the skeleton active but nearly invisible, at alpha
                // 0.01.
                if(!PathTip.IsShowSoldier)
                    skeletonGraphicTM.color = new Color(1, 1, 1, 0.01f);
                else
                {
                    skeletonGraphicTM.color = new Color(1, 1, 1, 1f);
                }
            
            }
            var TerrainPos = world.Terrain.transform.position;
            //计算出最近的一个点位置（在第一阶段实际的做法是从生产点的行军开始的）
            var startPos = world.Part<SoldierBuilderManager>().PathStartPoints[Data.PathID];
            // Uses the curvy path's points when a tip exists, otherwise the manager's stored path
            // for this PathID.
            var path =PathTip == null? world.Part<SoldierBuilderManager>().Paths[Data.PathID]: PathTip.curvyPath.pointList;
            var index = SoldierBase.FindPathIndex(path,startPos);
           
            // Default scale is 2; a nonzero TanMaShowPos replaces it, so a value of 3 makes the
            // offset 3 × SENDTROOPS_OFFSETTIME.
            var offsetPosScale = 2f;
            if (PathTip != null && PathTip.TanMaShowPos != 0)
            {
                offsetPosScale = PathTip.TanMaShowPos;
            }
            var offset = SoldierBuilderManagerOutput.SENDTROOPS_OFFSETTIME * offsetPosScale;
            // Predicts where a unit moving at SENDTROOPS_SPEED would be after that offset,
            // starting from startPos at the found index.
            var pos = SoldierBase.GetPredictPos(offset, SoldierBuilderManagerOutput.SENDTROOPS_SPEED, startPos, index, path);
            //进度位置加上父亲节点的位置,（copath的位置是全局坐标）,也就说terrain是原点
            transform.position = TerrainPos + pos;
            // The arrow points from the marker back toward the path start.
            Arrow.up = (startPos - pos).normalized;
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_13");
            // Reads the arrow's resulting local z angle, which picks the animation below.
            var z = Arrow.transform.localEulerAngles.z;
            // Bones are updated first so the "UI" bone point reflects the current pose before
            // Downcount is placed on it.
            skeletonGraphicTM.Skeleton.RootBone.UpdateWorldTransform();
            var  pp = skeletonGraphicTM.Skeleton.GetBonePoint("UI");
            Downcount.transform.localPosition= skeletonGraphicTM.transform.localPosition+pp;
            skeletonGraphicTM.transform.localEulerAngles = Vector3.zero;
            // Quadrants are split at 45° steps. For example, z = 200 falls in [135, 225), which
            // gives Arise_B and ADown. Angles from 315 to 360 and below 45 fall to the last
            // branch. The left case mirrors the side clip by turning 180° around y, and both side
            // cases lift the marker 40 units.
            if (z >= 45 && z < 135)
            {
                skeletonGraphicTM.transform.localEulerAngles = new Vector3(0, 180, 0);
                skeletonGraphicTM.AnimationState.SetAnimation(0, "Arise_S", false);
                aniType = AniType.ALeft;
                transform.position=new Vector3(transform.position.x,transform.position.y+40,0);
            }
            else if (z >= 135 && z < 225)
            {
                skeletonGraphicTM.AnimationState.SetAnimation(0, "Arise_B", false);
                aniType = AniType.ADown;
            }
            else if (z < 315 && z >= 225)
            {
                skeletonGraphicTM.AnimationState.SetAnimation(0, "Arise_S", false);
                aniType = AniType.ARight;
                transform.position=new Vector3(transform.position.x,transform.position.y+40,0);
            }
            else
            {
                skeletonGraphicTM.AnimationState.SetAnimation(0, "Arise_F", false);
             
                aniType = AniType.AUp;
            }
         
            skeletonGraphicTM.AnimationState.Event += OnStateEvent;
     
            Select.SetActive(false);
           
        }

        private void OnStateEvent(Spine.TrackEntry trackEntry, Spine.Event e)
        {
            // The Downcount image only appears once the Arise clip fires its "Show" event.
            if (e.Data.Name == "Show")
            {
                Downcount.gameObject.SetActive(true);
            }
        }

        public void Clear()
        {
            Data = null;
        }

        private void Update()
        {
            if (Data != null)
            {
                var downcountManager = (WorldBase.Current as BattleWorld).Part<SoldierBuilderManager>();
                // At Downcount equal to MaxDowncount the fill is 0; as Downcount reaches 0 the
                // fill reaches 1.
                Downcount.fillAmount = 1 - downcountManager.Downcount / downcountManager.MaxDowncount;
            }
        }
        
        private void OnEnable()
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            // With no battle world active, no listeners are added.
            if (world == null)
            {
                return;
            }

            world.Messenger.Add(BattleWorldMsgID.PositionOperate_ShowPanel, onPositionOperate_ShowPanel);
            world.Messenger.Add(BattleWorldMsgID.PositionOperate_HidePanel, onPositionOperate_HidePanel);
        }

        private void OnDisable()
        {
            BattleWorld world = WorldBase.Current as BattleWorld;
            if (world != null)
            {
                // Removes the same handlers added in OnEnable.
                world.Messenger.Remove(BattleWorldMsgID.PositionOperate_ShowPanel, onPositionOperate_ShowPanel);
                world.Messenger.Remove(BattleWorldMsgID.PositionOperate_HidePanel, onPositionOperate_HidePanel);
            }
        }
        private void onPositionOperate_HidePanel(object obj)
        {
            // Restores clicks and full alpha on child graphics. The skeleton on a soldier-hiding
            // path is skipped so its 0.01 alpha survives.
            base.GetComponent<Graphic>().raycastTarget = true;
            Graphic[] gs = base.GetComponentsInChildren<Graphic>();
            for (int i = 0; i < gs.Length; ++i)
            {
                if (gs[i].gameObject != base.gameObject && !(gs[i] == skeletonGraphicTM && PathTip != null && !PathTip.IsShowSoldier))
                {
                    Color c = gs[i].color;
                    c.a = 1;
                    gs[i].color = c;
                }
            }
        }


        private void onPositionOperate_ShowPanel(object obj)
        {
            // Stops this marker from taking raycasts and halves child alpha, with the same
            // exclusions as the hide handler.
            base.GetComponent<Graphic>().raycastTarget = false;
            Graphic[] gs = base.GetComponentsInChildren<Graphic>();
            for (int i = 0; i < gs.Length; ++i)
            {
                if (gs[i].gameObject != base.gameObject && !(gs[i] == skeletonGraphicTM && PathTip != null && !PathTip.IsShowSoldier))
                {
                    Color c = gs[i].color;
                    c.a = 0.5f;
                    gs[i].color = c;
                }
            }
        }

        public void HideAnimation()
        {
            // Clears Data first so Update stops driving the fill and clicks stop broadcasting
            // during the exit clip.
            Clear();
            Downcount.gameObject.SetActive(false);
            Downcount.fillAmount = 1;
            // Left and right share the side Farewell clip; the y-mirroring from Init still applies
            // to the left case.
            switch (aniType)
            {
                case AniType.ARight:
                case AniType.ALeft:
                    skeletonGraphicTM.AnimationState.SetAnimation(0, "Farewell_S", false);
                    break;
                case AniType.AUp:
                    skeletonGraphicTM.AnimationState.SetAnimation(0, "Farewell_F", false);
                    break;
                case AniType.ADown:
                    skeletonGraphicTM.AnimationState.SetAnimation(0, "Farewell_B", false);
                    break;
            }
            // HandleEvent removes itself on the first completion, then deactivates the marker.
            skeletonGraphicTM.AnimationState.Complete += HandleEvent;
            MonoSingleton<AudioManagerSource>.I.PlayAsync("SFX_War_14");
        }

        void HandleEvent(Spine.TrackEntry trackEntry)
        {
            skeletonGraphicTM.AnimationState.Complete -= HandleEvent;
            gameObject.SetActive(false);
        }
    }
}
