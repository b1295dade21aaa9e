/*
 * Shows floating popup text for battle events. On enable it subscribes to eleven messages, each
 * carrying a position, and every handler forwards to showAttackChar with its own message ID.
 * showAttackChar looks up that ID's config in AttackCharPart, rolls the config's probability,
 * picks a random prefab entry and starts a coroutine. The coroutine instantiates the prefab under
 * the shared panel, holds it for one second of world time and then releases it.
 */
using System;
using EVLARO.Play;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using System.Collections;

namespace Worlds.Battle
{
    public class AttackCharPartOutput : IPartOutput, IDisposable, IEnabled, ILogicUpdate
    {
        private BattleWorld _world;
        /// <summary>
        /// Folder prefix for popup prefabs; createAttackChar appends the prefab name and ".prefab".
        /// </summary>
        private const string assetDir = "Worlds/Battle/AttackCharPart/Prefab";

        /// <summary>
        /// Shared parent for every popup; found by name once and then cached.
        /// </summary>
        private Transform _panel;

        public AttackCharPartOutput(BattleWorld world)
        {
            _world = world;
        }

        public void Dispose()
        {
            // Releases the panel that AttackCharPart.Preload instantiated through Addressables, so
            // this half ends the panel's lifetime.
            Addressables.ReleaseInstance(_panel.gameObject);
            _panel = null;
            _world = null;
        }

        public void OnEnable()
        {
            // Searched only the first time; later enables reuse the cached transform. The search
            // relies on Preload having already instantiated and named the panel.
            if (_panel == null)
            {
                _panel = GameObject.Find("AttackCharPartPanel").transform;
            }
            addListener();
        }
        public void OnDisable()
        {
            removeListener();
        }

        private void addListener()
        {
            //射手塔击杀
            _world.Messenger.Add(BattleWorldMsgID.ArcherTowerKill, onArcherTowerKill);
            //回血
            _world.Messenger.Add(BattleWorldMsgID.BarracksTowerAttack, onBarracksTowerAttack);
            //炮击减速
            _world.Messenger.Add(BattleWorldMsgID.ArtilleryTowerAttack, onArtilleryTowerAttack);
            //法师击杀
            _world.Messenger.Add(BattleWorldMsgID.CasterTowerKill, onCasterTowerKill);
            //射手暴击
            _world.Messenger.Add(BattleWorldMsgID.ArcherCrit, onArcherCrit);
            //其他暴击
            _world.Messenger.Add(BattleWorldMsgID.OtherCrit, onOtherCrit);
            //忠南天师
            _world.Messenger.Add(BattleWorldMsgID.ZhongNanTianShi, onZhongNanTianShi);
            //大漠道士
            _world.Messenger.Add(BattleWorldMsgID.DaMoDaoShi, onDaMoDaoShi);
            //电击塔
            _world.Messenger.Add(BattleWorldMsgID.ElectricShock,onElectricShock);
            //破甲
            _world.Messenger.Add(BattleWorldMsgID.PoJiaYiJi, onPoJiaYiJi);
            //其他兵躲闪
            _world.Messenger.Add(BattleWorldMsgID.AttackOtherMiss, AttackOtherMiss);
        }
        /// <summary>
        /// Removes exactly the delegates addListener added, so repeated enable/disable cycles do
        /// not stack subscriptions.
        /// </summary>
        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.ArcherTowerKill, onArcherTowerKill);
            _world.Messenger.Remove(BattleWorldMsgID.BarracksTowerAttack, onBarracksTowerAttack);
            _world.Messenger.Remove(BattleWorldMsgID.ArtilleryTowerAttack, onArtilleryTowerAttack);
            _world.Messenger.Remove(BattleWorldMsgID.CasterTowerKill, onCasterTowerKill);
            _world.Messenger.Remove(BattleWorldMsgID.ArcherCrit, onArcherCrit);
            _world.Messenger.Remove(BattleWorldMsgID.OtherCrit, onOtherCrit);
            _world.Messenger.Remove(BattleWorldMsgID.ZhongNanTianShi, onZhongNanTianShi);
            _world.Messenger.Remove(BattleWorldMsgID.DaMoDaoShi, onDaMoDaoShi);
            _world.Messenger.Remove(BattleWorldMsgID.ElectricShock, onElectricShock);
            _world.Messenger.Remove(BattleWorldMsgID.PoJiaYiJi, onPoJiaYiJi);
            _world.Messenger.Remove(BattleWorldMsgID.AttackOtherMiss, AttackOtherMiss);
        }

        //其他兵躲闪
        private void AttackOtherMiss(object obj)
        {
            // Every broadcast for these IDs must carry a boxed Vector3; any other payload makes
            // the unboxing cast throw InvalidCastException.
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.AttackOtherMiss);
        }
        //破甲
        private void onPoJiaYiJi(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.PoJiaYiJi);
        }
        //法师击杀
        private void onCasterTowerKill(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.CasterTowerKill);
        }
        //射手暴击
        private void onArcherCrit(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.ArcherCrit);
        }
        //其他暴击
        private void onOtherCrit(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.OtherCrit);
        }
        //忠南天师
        private void onZhongNanTianShi(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.ZhongNanTianShi);
        }
        //大漠道士
        private void onDaMoDaoShi(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.DaMoDaoShi);
        }
        //电击塔攻击
        private void onElectricShock(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.ElectricShock);
        }
        //炮击减速
        private void onArtilleryTowerAttack(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.ArtilleryTowerAttack);
        }
        //回血
        private void onBarracksTowerAttack(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.BarracksTowerAttack);
        }
        //射手塔击杀
        private void onArcherTowerKill(object obj)
        {
            Vector3 pos = (Vector3)obj;
            showAttackChar(pos, BattleWorldMsgID.ArcherTowerKill);
        }

        public void LogicUpdate()
        {

        }
        //显示弹出字符
        private void showAttackChar(Vector3 pos, BattleWorldMsgID id)
        {
            // Reads the dictionary AttackCharPart built in Preload; an ID without a config row
            // throws KeyNotFoundException.
            AttackCharConfig cfg = _world.Part<AttackCharPart>().AttackCharConfigs[id];
            // Unity's float Random.Range returns a value from 0 to 1 inclusive. A Probability of
            // 0.25 therefore shows a popup about a quarter of the time, and 0 never shows one.
            if (UnityEngine.Random.Range(0f, 1f) < cfg.Probability)
            {
                //随机选一个池
                int text = UnityEngine.Random.Range(0, cfg.Prefabs.Length);
                // The integer Random.Range excludes its upper bound, so with three entries the
                // index is 0, 1 or 2.
                string asset = cfg.Prefabs[text];
                // The entry goes through MultiLanguage.ToCL, and the result becomes the prefab
                // name. An empty result logs an error and creates no popup.
                string textInfo = MultiLanguage.ToCL(asset);
                if (!string.IsNullOrEmpty(textInfo))
                {
                    CoroutineHelper.Start(createAttackChar(pos, textInfo));
                }
                else
                {
                    Debug.LogError("找不到特效文字预制 textID=" + asset);
                }
            }
        }
        //创建弹出字符
        private IEnumerator createAttackChar(Vector3 pos, string asset)
        {
            // For example, the name "Crit" loads "Worlds/Battle/AttackCharPart/Prefab/Crit.prefab"
            // as a child of the panel; yielding the handle waits for the instantiation before the
            // object is placed.
            AsyncOperationHandle<GameObject> loader = Addressables.InstantiateAsync($"{assetDir}/"+asset+".prefab", _panel);
            yield return loader;
            // Sets the world-space position from the message, whatever the parent's placement is.
            loader.Result.transform.position = pos;
            //停留时间
            float time = 1f;
            // The lifetime is counted in WorldTime, which stops while the battle is paused. A
            // popup therefore stays visible through a pause and disappears after one second of
            // unpaused play.
            var startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < time)
            {
                yield return null;
            }
            // Releasing the instance destroys the object and releases the Addressables handle.
            Addressables.ReleaseInstance(loader.Result);
        }
    }
}
