/*
 * Owns the hero hall panel and the talent tree it edits. The constructor starts two async loads:
 * one instantiates the panel and then creates input and output, and the other reads
 * HeroTalentConfigs; the related fields stay null until each load finishes. Talent clicks write
 * into the record of the hero named by the static SoldierType. The first change snapshots the tree
 * in _oldTree, and close or reset drop that snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.GameMap
{
    public class HeroHallPanelPart : Part<GameMapWorld>
    {
        /// <summary> 输入 </summary>
        HeroHallPanelPartInput _partInput;
        /// <summary> 输出 </summary>
        HeroHallPanelPartOutput _partOutput;

        public HeroTalentConfig [] HeroTalentConfigs;

        private int[] _oldTree;

        public bool Changed => _oldTree != null;
        
        public static string SoldierType;

        /// <summary>
        /// Finds the config for a soldier type, row ID and position Index, returning null when none
        /// matches; Array.Find throws while HeroTalentConfigs is still unloaded.
        /// </summary>
        public HeroTalentConfig this[string SoldierType , int id, int index] => Array.Find(HeroTalentConfigs, t => t.SoldierType == SoldierType && t.ID == id && t.Index == index);
        
        public HeroHallPanelPart(WorldBase worldBase) : base(worldBase)
        {
            loadPanel();
            loadConfig();
        }
        public override void Dispose()
        {
            // Input and output exist only once loadPanel has finished, hence the null checks here
            // and in enable and disable.
            _partInput?.Dispose();
            _partOutput?.Dispose();
        }
        public override void OnEnable()
        {
            base.OnEnable();
            _partInput?.OnEnable();
            _partOutput?.OnEnable();
            addListener();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            _partInput?.OnDisable();
            _partOutput?.OnDisable();
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.ClickHeroItem, onClickHeroTalentItem, 10);
            _world.Messenger.Add(GameMapWorldMsgID.ResetHeroPoint, onResetHeroTalentTree, 10);
            _world.Messenger.Add(GameMapWorldMsgID.HeroHall_Close,onHeroTalent_Close);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.ClickHeroItem, onClickHeroTalentItem);
            _world.Messenger.Remove(GameMapWorldMsgID.ResetHeroPoint, onResetHeroTalentTree);
            _world.Messenger.Remove(GameMapWorldMsgID.HeroHall_Close,onHeroTalent_Close);
        }

        private void onHeroTalent_Close(object obj)
        {
            _oldTree = null;
            GameRecordDatas.Save();
        }

        private void onTalent_Cancel(object obj)
        {
            _world.MapData.GetHeroRecord(_world.MapData.CurrentHero).TalentTree = _oldTree;
            _oldTree = null;
        }
        private void onResetHeroTalentTree(object obj)
        {
            _world.MapData.GetHeroRecord(SoldierType).TalentTree = new int[6];
            _oldTree = null;
        }
        private void onClickHeroTalentItem(object obj)
        {
            var data = _world.MapData.GetHeroRecord(SoldierType);

            if (_oldTree == null)
            {
                // The copy is taken once, before the first write, so it keeps the tree as it stood
                // before this round of edits.
                _oldTree = new int[data.TalentTree.Length];
                Array.Copy(data.TalentTree , _oldTree, _oldTree.Length);
            }
            
            var config = obj as HeroTalentConfig;
            // ID picks the row and Index how many of its talents are taken: ID 2 with Index 3 sets
            // slot 1 to 3.
            data.TalentTree[config.ID - 1] = config.Index;
        }

        async private void loadPanel()
        {
            var go = await Addressables.InstantiateAsync("Worlds/GameMap/HeroHallPart/Panel").Task;
            go.name = "HeroHallPartPanel";
            _partInput = new HeroHallPanelPartInput(_world);
            _partOutput = new HeroHallPanelPartOutput(_world);
            
            // If the part was enabled while the panel loaded, OnEnable skipped the then-null input
            // and output, so they are enabled here.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
            }
        }

        private async void loadConfig()
        {
            var data = await Addressables.LoadAssetAsync<TextAsset>("Worlds/GameMap/HeroTalentConfigs").Task;
            HeroTalentConfigs = HeroTalentConfig.ToArray(data.text);
        }

        /// <summary>
        /// The parameter shadows the static SoldierType; an empty string selects the current hero.
        /// </summary>
        public int GetSurplusPoint(string SoldierType = "")
        {
            if (SoldierType == "")
            {
                SoldierType = _world.MapData.CurrentHero;
            }
            var record = _world.MapData.GetHeroRecord(SoldierType);
            var key = 0;
            // Sums the stars of talents 1..v in rows 1 to 5, where v is the row's tree value. For
            // a tree of [2,1,0,0,0] with stars 1 and 2 in row 1 and 1 in row 2, the cost is 4, so
            // a Count of 10 leaves 6.
            for (int i = 0; i < 5; i++)
            {
                var v = record.TalentTree[i];
                for (int j = 0; j < v; j++)
                {
                    key += this[SoldierType, i + 1, j + 1].Stars;
                }
            }

            return record.Count - key;
        }
    }
}
