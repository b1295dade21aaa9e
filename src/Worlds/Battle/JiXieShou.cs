/*
 * Runs a four-step clickable sequence on a Spine graphic that ends by killing the soldier whose
 * type matches the string tested in OnClickItem4. A one-shot SoldierBuilder_Start message shows
 * Item1. Each click on Item1 to Item3 hides that item, plays the next form animation and then its
 * looping stand animation, and reveals the following item after a delay. Item4 checks the
 * ShangQiang skill on the matching soldiers, plays form_4, and on that animation's "Attack" event
 * calls ShangQiang.Kill. ShangQiang.deathUp also calls OnClickItem4 itself once Item4 is showing.
 */
using EVLARO.Core;
using EVLARO.Play;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    public class JiXieShou : MonoBehaviour
    {
        public GameObject Item1;
        public GameObject Item2;
        public GameObject Item3;
        public GameObject Item4;

        public SkeletonGraphic SpineGraphic;
        private BattleWorld _world;

        void Start()
        {
            // Assumes the current world is a BattleWorld; otherwise the cast yields null and the
            // next line throws.
            _world = WorldBase.Current as BattleWorld;
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        private void onSoldierBuilder_Start(object obj)
        {
            // Unsubscribes first, so Item1 is shown only for the first SoldierBuilder_Start
            // message.
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
            Item1.SetActive(true);
        }

        private IEnumerator delayShow(float delay, GameObject obj)
        {
            yield return new WaitForSeconds(delay);
            obj.SetActive(true);
        }

        public void OnClickItem1()
        {
            Item1.SetActive(false);
            SpineGraphic.AnimationState.SetAnimation(0, "form_1", false);
            SpineGraphic.AnimationState.AddAnimation(0, "form_1_Stand", true, 0);
            // Item2 appears 2 seconds later; Item3 and Item4 follow the same pattern after 3.5 and
            // 4.5 seconds.
            StartCoroutine(delayShow(2, Item2));
        }

        public void OnClickItem2()
        {
            Item2.SetActive(false);
            SpineGraphic.AnimationState.SetAnimation(0, "form_2", false);
            SpineGraphic.AnimationState.AddAnimation(0, "form_2_Stand", true, 0);
            StartCoroutine(delayShow(3.5f, Item3));
        }

        public void OnClickItem3()
        {
            Item3.SetActive(false);
            SpineGraphic.AnimationState.SetAnimation(0, "form_3", false);
            SpineGraphic.AnimationState.AddAnimation(0, "form_3_Stand", true, 0);
            StartCoroutine(delayShow(4.5f, Item4));
        }

        public void OnClickItem4()
        {
            DataManager dataManager = _world.Part<DataManager>();
            bool exist = false;
            // At least one soldier of the matching type must exist, and every such soldier must
            // report CanKill; any one that does not aborts the click and leaves Item4 visible.
            foreach (var item in dataManager.Soldiers)
            {
                if (item.Value.Config.SoldierType == "异形皇后")
                {
                    exist = true;
                    ShangQiang shang = item.Value.skillManager.Get(SkillNames.ShangQiang) as ShangQiang;
                    if (!shang.CanKill())
                    {
                        return;
                    }
                }
            }
            if (!exist) return;
            Item4.SetActive(false);
            // Subscribes before starting form_4 so its "Attack" event is caught; the handler
            // detaches itself when that event fires.
            SpineGraphic.AnimationState.Event += this.onBuildingEvent;
            SpineGraphic.AnimationState.SetAnimation(0, "form_4", false);
        }

        private void onBuildingEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // Any other event raised during form_4 is ignored and leaves the handler attached.
            if (e.ToString () == "Attack")
            {
                SpineGraphic.AnimationState.Event -= this.onBuildingEvent;
                DataManager dataManager = _world.Part<DataManager>();

                foreach (var item in dataManager.Soldiers)
                {
                    // Only the first matching soldier is killed, then the loop returns.
                    if (item.Value.Config.SoldierType == "异形皇后")
                    {
                        ShangQiang shang = item.Value.skillManager.Get(SkillNames.ShangQiang) as ShangQiang;
                        shang.Kill();
                        return;
                    }
                }
            }
        }

    }
}
