/*
 * Drives the camp panel's visuals in response to Messenger messages. The first OnEnable finds the
 * panel and caches it, and every OnEnable hides it, subscribes nine handlers and refreshes the
 * star counter. Only the first OnEnable instantiates the prefab of the current camp map.
 * CampMapOrLight.x holds the selected map ID and y holds the lighting state (negative for night,
 * positive for day). The map-select, day and night handlers write these values and save at once.
 * While the panel or the map list is open, a back-key handler is registered with the Messenger and
 * removed again when that view closes.
 */
using EVLARO.Play;
using EVLARO.Core;
using UnityEngine;

using UnityEngine.AddressableAssets;
using System.Collections;

namespace Worlds.GameMap
{
    public class CampPartOutput : IPartOutput
    {
        GameMapWorld _world;
        private CampPartPanelComps _comps;
        private GameObject gObj;
        public CampPartOutput(GameMapWorld world)
        {
            this._world = world;
        }

        public void Dispose()
        {
            _world = null;
        }

        public void OnEnable()
        {
            if (_comps == null)
            {
                _comps = GameObject.Find("CampPanel").GetComponent<CampPartPanelComps>();
            }
            _comps.gameObject.SetActive(false);
            addListener();
            int star = _world.Part<TalentPart>().GetSurplusStar();
            // The counter reads "surplus/max". For example, 3 surplus stars against a maximum of
            // 12 gives "3/12".
            _comps.StarText.text = string.Format("{0}/{1}", star, _world.MapData.GetMaxStar(GlobalConfig.BattleSceneConfigs));
            // Later enables keep the prefab already created. After the first time, only
            // onClickMapItem replaces it.
            if (gObj != null) return;

            // CampMapConfigs is keyed by map ID, and CutCamp subtracts one. Map ID 1 shows child 0
            // of gHuoPen.
            var name = GlobalConfig.CampMapConfigs[_world.MapData.CampMapOrLight.x].Prefab;
            // WaitForCompletion blocks until the Addressables instance is created.
            gObj = Addressables.InstantiateAsync("Worlds/GameMap/CampPart/Prefab/" + name + ".prefab", _comps.Panel).WaitForCompletion();
            CutCamp(_world.MapData.CampMapOrLight.x - 1);
        }
        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.OpenCampPanel, onOpenCampPanel);
            _world.Messenger.Add(GameMapWorldMsgID.CloseCampPanel, onCloseCampPanel);
            _world.Messenger.Add(GameMapWorldMsgID.ClickTalentItem, onClickItem);
            _world.Messenger.Add(GameMapWorldMsgID.ResetTalentTree, onResetStar);
            _world.Messenger.Add(GameMapWorldMsgID.Openscene_Camp, onOpenScene);
            _world.Messenger.Add(GameMapWorldMsgID.Closescene_Camp, onCloseScene);
            _world.Messenger.Add(GameMapWorldMsgID.ClickMapItem_Camp, onClickMapItem);
            _world.Messenger.Add(GameMapWorldMsgID.ClickDay_Camp, onClickMapDay);
            _world.Messenger.Add(GameMapWorldMsgID.ClickNight_Camp, onClickMapNight);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.OpenCampPanel, onOpenCampPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.CloseCampPanel, onCloseCampPanel);
            _world.Messenger.Remove(GameMapWorldMsgID.ClickTalentItem, onClickItem);
            _world.Messenger.Remove(GameMapWorldMsgID.ResetTalentTree, onResetStar);
            _world.Messenger.Remove(GameMapWorldMsgID.Openscene_Camp, onOpenScene);
            _world.Messenger.Remove(GameMapWorldMsgID.Closescene_Camp, onCloseScene);
            _world.Messenger.Remove(GameMapWorldMsgID.ClickMapItem_Camp, onClickMapItem);
            _world.Messenger.Remove(GameMapWorldMsgID.ClickDay_Camp, onClickMapDay);
            _world.Messenger.Remove(GameMapWorldMsgID.ClickNight_Camp, onClickMapNight);
        }

        private void onOpenCampPanel(object obj)
        {
            // The camera's Volume is fully weighted at night (y < 0) and off in daytime, matching
            // the values the day and night handlers set.
            Camera.main.GetComponent<UnityEngine.Rendering.Volume>().weight = _world.MapData.CampMapOrLight.y < 0 ? 1 : 0;
            // Raycasts on the animation image are blocked until showCamp releases them after
            // CampAnimatorTime seconds, so clicks during the opening animation are caught.
            _comps.AnimatorImage.raycastTarget = true;
            CoroutineHelper.Start(showCamp());
            _comps.CampAnimator.Play("KaiChang_End");
            _comps.PanelEffect.Show();
            // Level labels use text 251 when LvIndex is at most 1 and text 252 otherwise, with "*"
            // replaced by LvIndex - 1. For example, LvIndex 3 shows "2".
            _comps.btnTalents.ForEach(t => t._Lv.text = MultiLanguage.ToCL(t.LvIndex <= 1 ? (251).ToString() : (252).ToString())
            .Replace("*", string.Format("{0}", t.LvIndex - 1)));
            _comps.mapPoint.SetActive(_world.MapData.NewUnlockCampMap.Count > 0);
            // Registered at priority 10. It is removed only in hideCamp, once the closing
            // animation has played.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKey, 10);
        }
        private IEnumerator showCamp()
        {
            yield return new WaitForSeconds(GlobalConfig.GameMapGlobalConfigs[GameMapGlobalConfigKey.CampAnimatorTime].Val_F);
            _comps.AnimatorImage.raycastTarget = false;
        }

        private void onCloseCampPanel(object obj)
        {
            CoroutineHelper.Start(hideCamp());
        }

        private IEnumerator hideCamp()
        {
            _comps.AnimatorImage.raycastTarget = true;
            _comps.CampAnimator.Play("KaiChang_Star");
            // The panel effect hides and back-key routing ends only after the configured animation
            // time has passed.
            yield return new WaitForSeconds(GlobalConfig.GameMapGlobalConfigs[GameMapGlobalConfigKey.CampAnimatorTime].Val_F);
            _comps.PanelEffect.Hide(_world);
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKey);
        }

        private void onClickItem(object obj)
        {
            int star = _world.Part<TalentPart>().GetSurplusStar();
            _comps.StarText.text = string.Format("{0}/{1}", star, _world.MapData.GetMaxStar(GlobalConfig.BattleSceneConfigs));
            var cfg = obj as TalentConfig;
            // Talent IDs index btnTalents from 1, so ID 1 refreshes element 0.
            _comps.btnTalents[cfg.ID - 1].Init(_world);
        }

        private void onResetStar(object obj)
        {
            var data = _world.MapData;
            // After a reset the counter shows MapData.Star, not TalentPart's surplus value.
            _comps.StarText.text = string.Format("{0}/{1}", data.Star, data.GetMaxStar(GlobalConfig.BattleSceneConfigs));
            _comps.btnTalents.ForEach(t => t.Init(_world));
        }
        private void onOpenScene(object obj)
        {
            _comps.PanelEffectDayOrNight.Show();
            ShowMapList();
            // The map list registers its own back-key handler at priority 11, next to the panel's
            // handler at priority 10.
            _world.Messenger.Add(GameMapWorldMsgID.OnBackKey, onBackKeyDayOrNight, 11);
        }
        private void onCloseScene(object obj)
        {
            _comps.PanelEffectDayOrNight.Hide();
            _world.Messenger.Remove(GameMapWorldMsgID.OnBackKey, onBackKeyDayOrNight);
            // Closing the list clears every new-unlock marker. It saves only when there was
            // something to clear.
            if(_world.MapData.NewUnlockCampMap.Count > 0)
            {
                _world.MapData.NewUnlockCampMap.Clear();
                GameRecordDatas.Save();
            }
            _comps.mapPoint.SetActive(_world.MapData.NewUnlockCampMap.Count > 0);
        }
        private void ShowMapList()
        {
            var cMap = _world.MapData.CampMapOrLight;
            // j counts from 0 while the config keys start at 1. The entry for the current map
            // (cfg.MapID == x) is switched on.
            TransformHelper.Foreach<CampItemComp>(_comps.contents, GlobalConfig.CampMapConfigs.Count, (j, comp) =>
            {
                var cfg = GlobalConfig.CampMapConfigs[j + 1];
                comp.Init(cfg, _world, cfg.MapID == cMap.x);
            });
            // Only the switch to the other lighting state is clickable. If y is 0, both buttons
            // are disabled.
            _comps.btnDay.interactable = cMap.y < 0;
            _comps.btnNight.interactable = cMap.y > 0;
        }

        private void onClickMapItem(object obj)
        {
            var cfg = obj as CampMapConfig;
            // The selection is stored and saved before the prefab is swapped, even when the map is
            // unchanged.
            _world.MapData.CampMapOrLight.x = cfg.MapID;
            GameRecordDatas.Save();
            var name = GlobalConfig.CampMapConfigs[cfg.MapID].Prefab;
            _comps.btnTalents.ForEach(t => t.RestPos());
            // Instantiated objects carry the "(Clone)" suffix. When the shown prefab already
            // matches the selected map, no new instance is made.
            if(gObj != null && gObj.name == name + "(Clone)")
            {
                return;
            }
            if(gObj != null)
            {
                GameObject.Destroy(gObj);
            }
            gObj = Addressables.InstantiateAsync("Worlds/GameMap/CampPart/Prefab/" + name + ".prefab", _comps.Panel).WaitForCompletion();
            CutCamp(cfg.MapID - 1);
        }
        private void onClickMapDay(object obj)
        {
            _comps.btnDay.interactable = false;
            _comps.btnNight.interactable = true;
            _world.MapData.CampMapOrLight.y = 1;
            GameRecordDatas.Save();
            Camera.main.GetComponent<UnityEngine.Rendering.Volume>().weight = 0;
            CampPart.OnLightChanged?.Invoke();
        }
        private void onClickMapNight(object obj)
        {
            _comps.btnDay.interactable = true;
            _comps.btnNight.interactable = false;
            _world.MapData.CampMapOrLight.y = -1;
            GameRecordDatas.Save();
            Camera.main.GetComponent<UnityEngine.Rendering.Volume>().weight = 1;
            CampPart.OnLightChanged?.Invoke();
        }

        private void onBackKey(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            _world.Messenger.Broadcast(GameMapWorldMsgID.CloseCampPanel);
        }
        /// <summary>
        /// This closes the list directly instead of broadcasting Closescene_Camp.
        /// </summary>
        private void onBackKeyDayOrNight(object obj)
        {
            _world.Messenger.Abort(GameMapWorldMsgID.OnBackKey);
            onCloseScene(null);
        }
        /// <summary>
        /// Only the child at index is activated. An index outside the child range, such as -1 for
        /// map ID 0, hides all of them.
        /// </summary>
        private void CutCamp(int index)
        {
            for (int i = 0; i < _comps.gHuoPen.childCount; i++)
            {
                var child = _comps.gHuoPen.GetChild(i);
                child.gameObject.SetActive(i == index);
            }
        }

        public void LogicUpdate()
        {
        }
    }
}
