/*
 * Turns the hero hall panel's buttons into world messages, each sent with a null payload. Close
 * and complete both broadcast HeroHall_Close, reset broadcasts ResetHeroPoint, and select
 * broadcasts HeroHall_Select. Handlers are added on OnEnable and the same delegates removed on
 * OnDisable.
 */
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    /// <summary>
    /// 输入器
    /// </summary>
    public class HeroHallPanelPartInput : IPartInput
    {
        /// <summary> 归属世界 </summary>
        GameMapWorld _world;

        HeroHallPanelPartComps _comps;


        public HeroHallPanelPartInput(GameMapWorld world)
        {
            _world = world;
            // The panel is found by name here in the constructor, so this object may only be
            // created after the panel exists and is active under the name HeroHallPartPanel, as
            // loadPanel arranges.
            _comps = GameObject.Find("HeroHallPartPanel").GetComponent<HeroHallPanelPartComps>();
        }
        public void Dispose()
        {
            _world = null;
        }
        public void OnEnable()
        {

            addListener();

        }

        public void OnDisable()
        {
            removeListener();
        }


        #region Custom


        private void addListener()
        {
            _comps.Close.onClick.AddListener(onClickClose);
            _comps.ResetPoint.onClick.AddListener(onClickResetHeroPoint);
            _comps.Complete.onClick.AddListener(onClickClose);
            _comps.SelectHero.onClick.AddListener(onClickSelectHero);
        }

        private void removeListener()
        {
            _comps.Close.onClick.RemoveListener(onClickClose);
            _comps.ResetPoint.onClick.RemoveListener(onClickResetHeroPoint);
            _comps.Complete.onClick.RemoveListener(onClickClose);
            _comps.SelectHero.onClick.RemoveListener(onClickSelectHero);
        }

        private void onClickSelectHero()
        {
            _world.Messenger.Broadcast(GameMapWorldMsgID.HeroHall_Select, null);
        }
        private void onClickResetHeroPoint()
        {
            // HeroHallPanelPart answers by replacing the hero's talent tree with six zeros and
            // dropping its snapshot.
            _world.Messenger.Broadcast(GameMapWorldMsgID.ResetHeroPoint, null);
        }

        private void onClickClose()
        {
            // HeroHallPanelPart clears its talent snapshot and saves the records on this message.
            _world.Messenger.Broadcast(GameMapWorldMsgID.HeroHall_Close,null);
        }
        #endregion

        #region 逻辑更新


        /// <summary>
        /// 逻辑更新
        /// </summary>
        public void LogicUpdate()
        {
        }
        #endregion
    }
}
