/*
 * Owns the talent screen's lifetime and writes talent choices into the map's save data. The
 * constructor starts an async Addressables load of the panel; once it arrives, the input and
 * output handlers are built, and they are enabled if the part already is. While enabled, the part
 * listens on the world messenger. A clicked talent item sets that talent's level in
 * MapData.TalentTree and saves, and a reset clears the tree and saves.
 */
using System;
using EVLARO.Play;
using UnityEngine;
using Debug = UnityEngine.Debug;
using EVLARO.Core;
using UnityEngine.AddressableAssets;
using Worlds.GameMap;

namespace Worlds.GameMap
{
    public class TalentPart:Part<GameMapWorld>
    {
        TalentPartInput _partInput;
        TalentPartOutput _partOutput;

        /// <summary>
        /// Changed reports whether this snapshot is held; both message handlers leave it null when
        /// they return.
        /// </summary>
        int[] _oldTree = null;
        public TalentPart(EVLARO.Play.WorldBase worldBase) : base(worldBase)
        {
            // The panel loads asynchronously, so input and output stay null until it finishes;
            // OnEnable, OnDisable and Dispose tolerate that.
            loadPanel();
        }
        public bool Changed { get { return _oldTree != null; } }

        /// <summary>
        /// Returns null when no row matches, as Array.Find gives the default value.
        /// </summary>
        public TalentConfig this[int id, int index]
        {
            get
            {
                return Array.Find(GlobalConfig.TalentConfigs, t => t.ID == id && t.Index == index);
            }
        }

        public override void Dispose()
        {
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

        void addListener()
        {
            _world.Messenger.Add(GameMapWorldMsgID.ClickTalentItem, onClickTalentItem, 10);
            _world.Messenger.Add(GameMapWorldMsgID.ResetTalentTree, onResetTalentTree, 10);
        }

        void removeListener()
        {
            _world.Messenger.Remove(GameMapWorldMsgID.ClickTalentItem, onClickTalentItem);
            _world.Messenger.Remove(GameMapWorldMsgID.ResetTalentTree, onResetTalentTree);
        }

        private void onResetTalentTree(object obj)
        {
            // A fresh array of six zeros, so every talent reads as level 0.
            _world.MapData.TalentTree = new int[6];
            _oldTree = null;
            GameRecordDatas.Save();
        }

        void onClickTalentItem(object obj)
        {
            if (_oldTree == null)
            {
                _oldTree = new int[_world.MapData.TalentTree.Length];
                Array.Copy(_world.MapData.TalentTree, _oldTree, _oldTree.Length);
            }
            var talent = obj as Worlds.GameMap.TalentConfig;
            // The slot is ID-1 and the value is the chosen level; a config with ID 3 and Index 2
            // sets TalentTree[2] = 2.
            _world.MapData.TalentTree[talent.ID - 1] = talent.Index;
            _oldTree = null;
            GameRecordDatas.Save();

        }


        async void loadPanel()
        {
            var panel = await Addressables.InstantiateAsync("Worlds/GameMap/TalentPart/Panel").Task;
            // The rename must happen before TalentPartInput is built, because its constructor
            // finds the panel by this exact name.
            panel.name = "TalentPartPanel";
            _partInput = new TalentPartInput(_world);
            _partOutput = new TalentPartOutput(_world);
            // Covers the case where OnEnable ran before loading finished, when the handlers did
            // not exist yet.
            if (Enabled)
            {
                _partInput.OnEnable();
                _partOutput.OnEnable();
                
            }
            
        }

        
        /// <summary>
        /// No1
        /// </summary>
        /// <returns></returns>
        public int GetSurplusStar()
        {
            // Uses the save record selected by RecordDataIndex.
            var datas = GameRecordDatas.RecordDatas.Records[_world.RecordDataIndex];
            return datas.GetSurplusStar(this);
        }
    }
}
