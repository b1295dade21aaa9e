/*
 * Keeps the main panel's badges in step with the game record: the star count, hero point count and
 * icon, talent point count, the new-hero and new-equipment dots, and the mask background. OnEnable
 * redraws all of them at once. Messenger handlers keep them current afterwards. The
 * CartToTalent_Close handler lasts from construction until Dispose, and the other handlers are
 * attached only while the output is enabled.
 */
using EVLARO.Core;
using EVLARO.Play;
using System.Collections;
using UnityEngine;

namespace Worlds.GameMap
{
    public class MainPanelPartOutput : IPartOutput
    {
        GameMapWorld _world;
        MainPanelComps _comps;
        public MainPanelPartOutput(GameMapWorld world)
        {
            _world = world;
            _comps = GameObject.Find("MainPanel").GetComponent<MainPanelComps>();
            // Added here rather than in addListener, so talent changes from CartToTalent_Close
            // refresh the badge even while the output is disabled.
            _world.Messenger.Add(GameMapWorldMsgID.CartToTalent_Close, onResetTalentTree);
        }

        public void Dispose()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.CartToTalent_Close, onResetTalentTree);
            _world = null;
        }


        public void OnEnable()
        {
            addListener();
            var record = _world.MapData;
            // Shows collected stars over the maximum, for example "12/45".
            _comps.Star.text = string.Format("{0}/{1}", record.Star, record.GetMaxStar(GlobalConfig.BattleSceneConfigs));
            onFixPoint(null);
            onFixEquipPoint(null);
            onTalentChanged();
            _comps.HeroPoint.SetActive(_world.MapData.NewUnlockHero.Count>0);
        }

        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.FixHeroPoint, onFixPoint);
            _world.Messenger.Add(GameMapWorldMsgID.ClickTalentItem, onClickTalentItem);
            _world.Messenger.Add(GameMapWorldMsgID.ResetTalentTree, onResetTalentTree);
            _world.Messenger.Add(GameMapWorldMsgID.Talent_Cancel, onTalent_Cancel);
            _world.Messenger.Add(GameMapWorldMsgID.MainUIMaskOpen, onOpenMainUIMask);
            _world.Messenger.Add(GameMapWorldMsgID.MainUIMaskClose, onCloseMainUIMask);
            _world.Messenger.Add(GameMapWorldMsgID.FixEquipPoint, onFixEquipPoint);
    

        }
        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.FixHeroPoint, onFixPoint);
            _world.Messenger.Remove(GameMapWorldMsgID.ClickTalentItem, onClickTalentItem);
            _world.Messenger.Remove(GameMapWorldMsgID.ResetTalentTree, onResetTalentTree);
            _world.Messenger.Remove(GameMapWorldMsgID.Talent_Cancel, onTalent_Cancel);
            _world.Messenger.Remove(GameMapWorldMsgID.MainUIMaskOpen, onOpenMainUIMask);
            _world.Messenger.Remove(GameMapWorldMsgID.MainUIMaskClose, onCloseMainUIMask);
            
            _world.Messenger.Remove(GameMapWorldMsgID.FixEquipPoint, onFixEquipPoint);
        }

        private void onCloseMainUIMask(object obj)
        {
            // The end animation is played every time, but the object is deactivated only if the
            // camp animator is active, after the same delay used when opening.
            _comps.CampAnimator.Play("KaiChang_End");
            if (_comps.CampAnimator.gameObject.activeSelf)
            {
                CoroutineHelper.Start(hideCamp());
            }
            _comps.PointBG.SetActive(false);
            // The hero hall close clears NewUnlockHero before broadcasting MainUIMaskClose, so the
            // dot goes off after closing that panel.
            _comps.HeroPoint.SetActive(_world.MapData.NewUnlockHero.Count > 0);
        }

        private IEnumerator hideCamp()
        {
            yield return new WaitForSeconds(GlobalConfig.GameMapGlobalConfigs[GameMapGlobalConfigKey.CampAnimatorTime].Val_F);
            _comps.CampAnimator.gameObject.SetActive(false);
        }

        private void onOpenMainUIMask(object obj)
        {
            _comps.PointBG.SetActive(true);
        }

        private void onTalent_Cancel(object obj)
        {
            onTalentChanged();
        }

        private void onResetTalentTree(object obj)
        {
            onTalentChanged();
        }

        private void onClickTalentItem(object obj)
        {
            onTalentChanged();
        }
        private void onTalentChanged()
        {
            var surplusStar = _world.Part<TalentPart>().GetSurplusStar();
            _comps.TalentPint.text = surplusStar.ToString();
            // The count shows only when points remain and Star minus surplus is below 64. Star 60
            // with 5 left gives 55 and shows the count; Star 70 with 5 left gives 65 and hides it.
            _comps.TalentPint.gameObject.SetActive(surplusStar > 0 && _world.MapData.Star - surplusStar < 64);
        }
        private void onFixPoint(object obj)
        {
            // The count shows only when positive. The icon follows MapData.CurrentHero, which
            // HeroHall_Select updates.
            var surplusHeroPoint = _world.Part<HeroHallPanelPart>().GetSurplusPoint("");
            _comps.HeroPint.gameObject.SetActive(surplusHeroPoint > 0);
            _comps.HeroPint.text = string.Format("{0}", surplusHeroPoint);
            AddressablesHelper.SetSpritePath(_comps.HeroIcon, "ArtResources/Icons/" + GlobalConfig.SoldierConfigs[_world.MapData.CurrentHero].Icon + ".png");
        }
        private void onFixEquipPoint(object obj)
        {
            _comps.EquipPoint.SetActive(_world.MapData.NewEquipments.Count > 0);
        }

        public void LogicUpdate()
        {
            
        }
    }
}
