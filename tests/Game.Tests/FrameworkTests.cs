/*
 * Checks the shared plumbing the worlds rely on, mostly through small listener lambdas that record
 * their names into a list so the order of calls can be asserted. The messenger tests pin the
 * dispatch order: Before listeners first, then higher weights, then equal weights in the order
 * they were added. They also show that Abort ends only the broadcast it is called in, even a
 * nested one. The world test drives the real start-up through GameHost and checks part caching,
 * teardown and the switch of WorldBase.Current. The language test checks relabelling, the change
 * event, the saved index and ToCL lookups, then restores language 0 because MultiLanguage is
 * static.
 */
using System;
using System.Collections.Generic;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.UI;
using Worlds.Battle;
using Worlds.GameMap;
using Worlds.Login;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The framework the worlds stand on: the ordered messenger, WorldBase's parts and Current,
    /// and the language table.
    /// </summary>
    public class FrameworkTests
    {
        // --- OrderedMessenger --------------------------------------------------------------------

        [Fact]
        public void MessengerCallsHigherWeightsFirstAndAbortStopsOnlyThatBroadcast()
        {
            IOrderedMessenger<LoginWorldMsgID, object> messenger = new OrderedMessenger<LoginWorldMsgID, object>();
            List<string> calls = new List<string>();
            bool abort = true;
            messenger.Add(LoginWorldMsgID.OnBackKey, o => calls.Add("world"));
            messenger.Add(LoginWorldMsgID.OnBackKey, o =>
            {
                calls.Add("panel");
                if (abort)
                {
                    messenger.Abort(LoginWorldMsgID.OnBackKey);
                }
            }, 10);
            messenger.Add(LoginWorldMsgID.OnBackKey, o => calls.Add("world2"));
            // MessengerDispatchOrder.Before puts this listener ahead of every weighted one, so it
            // runs first even though view has weight 12.
            messenger.Add(LoginWorldMsgID.OnBackKey, o => calls.Add("before"), MessengerDispatchOrder.Before);
            messenger.Add(LoginWorldMsgID.OnBackKey, o => calls.Add("view"), 12);

            // Trace: before, then view (12), then panel (10); panel aborts, so world and world2,
            // both at the default weight, are skipped.
            messenger.Broadcast(LoginWorldMsgID.OnBackKey, null);
            Assert.Equal(new[] { "before", "view", "panel" }, calls);

            calls.Clear();
            abort = false;
            // With abort off the same listeners run in full, so the earlier Abort did not carry
            // over; world and world2 keep their add order.
            messenger.Broadcast(LoginWorldMsgID.OnBackKey, null);
            Assert.Equal(new[] { "before", "view", "panel", "world", "world2" }, calls);
        }

        [Fact]
        public void AbortInsideANestedBroadcastStopsOnlyTheInnerOne()
        {
            // As in battle: the back key hides the info panel, and the hero aborts that hide.
            IOrderedMessenger<BattleWorldMsgID, object> messenger = new OrderedMessenger<BattleWorldMsgID, object>();
            List<string> calls = new List<string>();
            messenger.Add(BattleWorldMsgID.OnBackKey, o =>
            {
                calls.Add("info back");
                // This inner broadcast finishes, or stops at its own abort, before the outer
                // OnBackKey broadcast moves on to its next listener.
                messenger.Broadcast(BattleWorldMsgID.SoldierInfo_Hide, null);
            }, 12);
            messenger.Add(BattleWorldMsgID.OnBackKey, o => calls.Add("world back"));
            messenger.Add(BattleWorldMsgID.SoldierInfo_Hide, o =>
            {
                calls.Add("hero");
                messenger.Abort(BattleWorldMsgID.SoldierInfo_Hide);
            }, 10);
            messenger.Add(BattleWorldMsgID.SoldierInfo_Hide, o => calls.Add("panel hide"));

            messenger.Broadcast(BattleWorldMsgID.OnBackKey, null);

            // hero (10) aborts SoldierInfo_Hide, so panel hide is skipped, yet world back still
            // runs because the outer broadcast was never aborted.
            Assert.Equal(new[] { "info back", "hero", "world back" }, calls);
        }

        [Fact]
        public void ListenersAddedOrRemovedDuringABroadcastChangeOnlyTheNextOne()
        {
            // As the prompt box does: the back key opens it, and opening adds its own back-key
            // listener at a higher weight, which must wait for the next key press.
            IOrderedMessenger<LoginWorldMsgID, object> messenger = new OrderedMessenger<LoginWorldMsgID, object>();
            List<string> calls = new List<string>();
            Action<object> later = o => calls.Add("later");
            Action<object> close = o =>
            {
                calls.Add("close");
                messenger.Abort(LoginWorldMsgID.OnBackKey);
            };
            messenger.Add(LoginWorldMsgID.OnBackKey, o =>
            {
                calls.Add("open");
                messenger.Add(LoginWorldMsgID.OnBackKey, close, 10);
                messenger.Remove(LoginWorldMsgID.OnBackKey, later);
            });
            messenger.Add(LoginWorldMsgID.OnBackKey, later);

            // Only open runs: close, added at weight 10 during this broadcast, does not join it,
            // and later, removed by open, does not run after it.
            messenger.Broadcast(LoginWorldMsgID.OnBackKey, null);
            Assert.Equal(new[] { "open" }, calls);

            calls.Clear();
            // Now close (10) runs ahead of open and aborts, so open does not run and no second
            // close is added.
            messenger.Broadcast(LoginWorldMsgID.OnBackKey, null);
            Assert.Equal(new[] { "close" }, calls);
        }

        // --- WorldBase ---------------------------------------------------------------------------

        [Fact]
        public void WorldMakesEachPartOnceAndDestroyDisablesAndForgetsThem()
        {
            // Start resets the data folder and the log, then runs frames until the login world is
            // current.
            LoginWorld world = GameHost.Start<LoginWorld>();
            Assert.Same(world, WorldBase.Current);
            LoginPart part = world.Part<LoginPart>();
            // Part caches its parts, so a second request returns the first instance.
            Assert.Same(part, world.Part<LoginPart>());
            List<GameRecordData> records = GameRecordDatas.RecordDatas.Records;
            int count = records.Count;
            // LoginPart handles CreateRecord by appending one record to the shared list held in
            // records.
            world.Messenger.Broadcast(LoginWorldMsgID.CreateRecord, null);
            Assert.Equal(count + 1, records.Count);

            world.Destroy();

            Assert.False(world.ContainsPart<LoginPart>());
            // The part was disabled, so it no longer listens.
            world.Messenger.Broadcast(LoginWorldMsgID.CreateRecord, null);
            Assert.Equal(count + 1, records.Count);
            // A world made by hand becomes Current on Create without going through the launcher.
            BattleWorld next = new BattleWorld();
            next.Create();
            Assert.Same(next, WorldBase.Current);
            // GameHost writes each log line as its type followed by the message, so these prefixes
            // match error and exception entries.
            Assert.DoesNotContain(GameHost.Log, l => l.StartsWith("Error") || l.StartsWith("Exception"));
        }

        // --- MultiLanguage -----------------------------------------------------------------------

        [Fact]
        public void LanguageSwitchRelabelsTextsAndIsStoredInTheSave()
        {
            GameHost.Reset();
            // InitConfig loads the table and SetLanguage(0) gives a known starting language; the
            // fresh record store below receives the saved index.
            MultiLanguage.InitConfig();
            MultiLanguage.SetLanguage(0);
            GameRecordDatas.RecordDatas = new GameRecordDatas { Records = new List<GameRecordData>() };
            MultiLanguageComp label = new GameObject("Label").AddComponent<MultiLanguageComp>();
            // TextID holds the sentence's numeric ID as a decimal string.
            label.TextID = ((int)MultiSentence.ID_4025).ToString();
            // One frame lets the component fill in its Text in the current language.
            FrameDriver.Step();
            Text text = label.GetComponent<Text>();
            Assert.Equal("护卫位置已满", text.text);

            int changes = 0;
            Action counted = () => changes++;
            MultiLanguage.OnLanguageChanged += counted;
            try
            {
                MultiLanguage.SetLanguage(2);
                // Setting the index it already has raises no event, so the count stays at one.
                MultiLanguage.SetLanguage(2);

                Assert.Equal(1, changes);
                Assert.Equal("All guard slots are taken", text.text);
                Assert.Equal(2, GameRecordDatas.RecordDatas.LanguageIndex);
                // The settings dropdowns list the names after the key column and select LanguageIndex.
                Assert.Equal("English", MultiLanguage.GetLanguageNames()[MultiLanguage.LanguageIndex + 1]);
                Assert.Equal("Locked", "未解锁".ToCL());
                // A key with no entry in the table comes back unchanged.
                Assert.Equal("no such key", "no such key".ToCL());
            }
            finally
            {
                // Unsubscribe and go back to language 0 so that later tests, which run one at a
                // time, start from the same static state.
                MultiLanguage.OnLanguageChanged -= counted;
                MultiLanguage.SetLanguage(0);
            }
        }
    }
}
