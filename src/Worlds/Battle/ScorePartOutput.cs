/*
 * Shows unlocked achievements one at a time in the panel named UI_ScorePartPanel. UnlockScore
 * queues a config and starts ScoreQueue, which drains the queue while no popup is running. Each
 * popup stays visible for about three seconds, and the next one starts five seconds after the
 * previous one. OnDisable drops anything still queued.
 */
using EVLARO.Play;
using System;
using System.Threading.Tasks;
using UnityEngine;
using System.Collections.Generic;
using Worlds.GameMap;
using EVLARO.Core;

namespace Worlds.Battle
{
    public class ScorePartOutput : IPartOutput
    {
        private BattleWorld _world;
        private ScorePartPanelComps _comps;
        private float _lastShowTime;
        private Coroutine _showCor;

        /// <summary>
        /// True while a popup cycle is running, so another ScoreQueue call only leaves its item for
        /// the running loop to pick up.
        /// </summary>
        private bool IsScoreShow;
        private Queue<ScoreConfig> _scoreQueue = new Queue<ScoreConfig>();

        public ScorePartOutput(BattleWorld world)
        {
            _world = world;
            _comps = GameObject.Find("UI_ScorePartPanel").GetComponent<ScorePartPanelComps>();

        }

        public void Dispose()
        {
            _showCor?.Stop();
        }

        public void LogicUpdate()
        {

        }

        /// <summary>
        /// Blocks a thread-pool thread for _time milliseconds and returns false, which ScoreQueue
        /// uses to clear IsScoreShow.
        /// </summary>
        private async Task<bool> RequestBody(int _time)
        {
            return await Task.Run(() =>
            {
                System.Threading.Thread.Sleep(_time);
                return false;
            });
        }

        
        public async void ScoreQueue()
        {
            while (_scoreQueue.Count > 0 && !IsScoreShow)
            {
                IsScoreShow = true;
                showUI(_scoreQueue.Dequeue());

                IsScoreShow = await RequestBody(5000);

                _lastShowTime = _world.WorldTime;
            }
        }

        public void OnDisable()
        {
            _scoreQueue.Clear();
        }

        public void OnEnable()
        {
        }

        public void UnlockScore(ScoreConfig config)
        {
            _scoreQueue.Enqueue( config );

            ScoreQueue();
        }

        /// <summary>
        /// Being async void, this returns to ScoreQueue at its first await, so the five-second wait
        /// there is what spaces the popups.
        /// </summary>
        public async void showUI(ScoreConfig config)
        {
            resetUI(config);

            _comps.PanelEffect.Show();

            await RequestBody(3000);

            if (_comps == null)
            {
                return;
            }
            _comps.PanelEffect.Hide();


        }

        private void resetUI(ScoreConfig config)
        {
            if (_comps == null)
            {
                return;
            }
            AddressablesHelper.SetSpritePath( _comps.Icon, "Worlds/GameMap/ScorePart/Sprite/" + config.Icon + ".png");


            _comps.Name.text = config.Name.ToCL();
            _comps.Info.text = config.Detail.ToCL();
        }
    }
}
