/*
 * Drives the title-screen world through xUnit tests. Each test either starts the login world with
 * GameHost or writes a records file and waits for the login world, then presses panel buttons
 * through EventSystem and FrameDriver. It then checks panels' active flags, the records file on
 * disk and the host log. The helpers share one pattern: Find returns the first live component of a
 * type, Click and Escape step frames after input so handlers run before assertions, and Slots
 * reads the record list's visible entries. Saves persist at GameRecordDatas.Path, so tests that
 * need given saves reset the host and rewrite that file before waiting for the login world.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Worlds.Login;
using Xunit;
using GameMapWorld = Worlds.GameMap.GameMapWorld;
using GameRecordData = Worlds.GameMap.GameRecordData;
using GameRecordDatas = Worlds.GameMap.GameRecordDatas;
using MapSceneData = Worlds.GameMap.MapSceneData;

namespace Game.Tests
{
    /// <summary>
    /// The title screen's jobs, from the start (Launcher) through the panels' own buttons and the
    /// messages they send.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void StartLoadsEverythingAndOpensTheTitleScreen()
        {
            var world = GameHost.Start<LoginWorld>();

            // After start, the saved records file must hold exactly the text of the shipped
            // gamerecords.json in streaming assets.
            Assert.Equal(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "gamerecords.json")), File.ReadAllText(GameRecordDatas.Path));
            Assert.NotNull(GameRecordDatas.RecordDatas);
            Assert.NotEmpty(GlobalConfig.BattleSceneConfigs);
            Assert.True(MultiLanguage.GetLanguageNames().Count > 1);
            // The language in use must be the one stored in the loaded records.
            Assert.Equal(GameRecordDatas.RecordDatas.LanguageIndex, MultiLanguage.LanguageIndex);
            Assert.NotNull(Find<HelpPanelComps>());
            // All six title-screen parts must be enabled right after start, before any button is
            // pressed.
            Assert.True(world.Part<SettingPart>().Enabled && world.Part<VersionPart>().Enabled
                && world.Part<InterfacePart>().Enabled && world.Part<PromptBoxPart>().Enabled
                && world.Part<ProductionTeamPart>().Enabled && world.Part<HelpPart>().Enabled);
            AudioSource music = AudioManagerSource.I._musicSources;
            Assert.True(music.isPlaying && music.loop && music.clip.name == "BGM_00_01");
            // Any log line starting with Error, Exception or Warning fails the start; other lines
            // are allowed.
            Assert.DoesNotContain(GameHost.Log, l => l.StartsWith("Error") || l.StartsWith("Exception") || l.StartsWith("Warning"));
        }

        [Fact]
        public void CreatingARecordSavesItAndJoinsIt()
        {
            var world = GameHost.Start<LoginWorld>();
            var login = Find<LoginPanelComps>();

            // The Login button only logs in; the record list stays hidden until OnClickLogin is
            // broadcast, which the test sends itself.
            Click(login.Login);
            Assert.True(GameHost.Logged("Steam"));
            Assert.False(login.RecordList.activeSelf);

            world.Messenger.Broadcast(LoginWorldMsgID.OnClickLogin, null);
            Assert.True(login.RecordList.activeSelf && login.RecordBG.activeSelf);
            // With no saves there is exactly one slot, showing the new view; Single fails if there
            // are more.
            RecordItemComp slot = Slots(login).Single();
            Assert.True(slot.NewView.activeSelf);

            // Creating writes a record whose only scene is the first configured level, then
            // WaitFor blocks until the map world is up.
            slot.OnClick_Create();
            var map = GameHost.WaitFor<GameMapWorld>();
            var saved = GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path));
            Assert.Equal(GlobalConfig.BattleSceneConfigs[0].SceneID, saved.Records.Single().MapSceneDatas.Single().SceneID);
            Assert.Equal(0, map.RecordDataIndex);
            // Same, not Equal: the map works on the very object held in RecordDatas, so its
            // changes land in what gets saved.
            Assert.Same(GameRecordDatas.RecordDatas.Records[0], map.MapData);
            Assert.False(world.ContainsPart<LoginPart>());
        }

        [Fact]
        public void JoiningAndDeletingSavedRecords()
        {
            // The host is reset before the file is written, so the login world reached below loads
            // these saves.
            GameHost.Reset();
            WriteRecords("A", "B");
            var world = Launch();
            var login = Find<LoginPanelComps>();
            world.Messenger.Broadcast(LoginWorldMsgID.OnClickLogin, null);
            RecordItemComp[] slots = Slots(login);
            // Two saves give three slots: one per save, then a new slot after them.
            Assert.Equal(3, slots.Length);
            Assert.True(slots[0].RecordView.activeSelf && slots[1].RecordView.activeSelf && slots[2].NewView.activeSelf);
            // Key 40's text and the slot's number, in the records' language (English).
            Assert.Equal(new[] { "Save 1", "Save 2" }, slots.Take(2).Select(s => s.Title.text));

            // Destroy only opens the archive prompt; nothing is deleted until its yes button is
            // clicked.
            slots[0].OnClick_Destroy();
            var prompt = Find<PromptBoxPanelComps>();
            Assert.True(prompt.Archive.activeSelf);
            Click(prompt.aBtnY);
            // The first save is gone from the file, leaving B, and the list rebuilds to one save
            // plus a new slot.
            Assert.Equal("B", GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records.Single().CurrentHero);
            Assert.Equal(2, Slots(login).Length);

            Slots(login)[0].OnClick_Join();
            var map = GameHost.WaitFor<GameMapWorld>();
            // The remaining save has moved to index 0, so joining it gives RecordDataIndex 0.
            Assert.Equal(0, map.RecordDataIndex);
            Assert.False(world.ContainsPart<LoginPart>());
        }

        [Fact]
        public void SettingsAreSavedAndApplied()
        {
            var world = GameHost.Start<LoginWorld>();
            var login = Find<LoginPanelComps>();
            Click(login.Setting);
            var setting = Find<SettingPanelComps>();
            Assert.True(setting.Panel.activeSelf && login.UIMask.activeSelf);
            Assert.Equal(0.4f, setting.Music.value);

            // What the panel's prefab holds: a translated text, and the sliders wired to AudioManager.
            var text = setting.Panel.AddComponent<MultiLanguageComp>();
            // The text is looked up by key, so the language change below must retranslate it; the
            // assertion after Finish checks the new string.
            text.TextID = "253";
            var audio = setting.gameObject.AddComponent<AudioManager>();
            setting.Music.onValueChanged.AddListener(_ => audio.SetMusicVolume(setting.Music));
            setting.Sound.onValueChanged.AddListener(_ => audio.SetSoundVolume(setting.Sound));
            // One frame lets the added component run its start-up before any value changes.
            FrameDriver.Step();

            // Values are set directly; the volume sliders act through the listeners above, and
            // Finish applies the rest and saves language and both volumes.
            setting.Language.value = 2;
            setting.Music.value = 0.7f;
            setting.Sound.value = 0.1f;
            setting.Resolution.value = 0;
            setting.FullScreen.isOn = false;
            Click(setting.Finish);

            Assert.Equal("Clear * to unlock", setting.Panel.GetComponent<Text>().text);
            Assert.Equal(0.7f, AudioManagerSource.I._musicSources.volume);
            Assert.Equal(0.1f, AudioManagerSource.I._soundSources.volume);
            // Resolution option 0 must come out as 1280 by 720, windowed because FullScreen was
            // turned off.
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.False(setting.Panel.activeSelf || login.UIMask.activeSelf);
            var saved = GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path));
            // The file keeps language 2 and both volumes exactly as set, so plain float equality
            // holds.
            Assert.Equal((2, 0.7f, 0.1f), (saved.LanguageIndex, saved.MusicVolume, saved.SoundVolume));
        }

        [Fact]
        public void HelpTeamVersionQQWeChatAndExitPanels()
        {
            var world = GameHost.Start<LoginWorld>();
            var login = Find<LoginPanelComps>();

            // The prefab carries the panel's effect on its root, which HelpPartOutput hides.
            var help = Find<HelpPanelComps>();
            help.PanelEffect = help.gameObject.AddComponent<PanelEffect_1>();
            Click(login.Link);
            Assert.True(help.gameObject.activeSelf);
            // Half a second of frames runs after opening and after Close, giving the panel effect
            // time to show or hide.
            FrameDriver.RunFor(0.5f);
            Click(help.Url);
            Click(help.DiscordUrl);
            // Each link button writes one OpenURL line to the log; these two are counted again
            // below.
            Assert.True(GameHost.Logged("OpenURL: https://store.steampowered.com/app/2050510/_/"));
            Assert.True(GameHost.Logged("OpenURL: http://discord.gg/QCyEBVSupb"));
            Click(help.Close);
            FrameDriver.RunFor(0.5f);
            Assert.False(help.gameObject.activeSelf);

            Click(login.ProductionTeam);
            var team = Find<ProductionTeamPanelComps>();
            Assert.True(team.Panel.activeSelf && login.UIMask.activeSelf);
            Click(team.BtnBi);
            Click(team.BtnWb);
            Click(team.BtnTt);
            // Five OpenURL lines in all: the two help links and the three team buttons.
            Assert.Equal(5, GameHost.Log.Count(l => l.Contains("OpenURL: ")));
            Click(team.BtnBack);
            Assert.False(team.Panel.activeSelf || login.UIMask.activeSelf);

            Click(login.Version);
            var version = Find<VersionPanelComps>();
            Assert.True(version.Panel.activeSelf && login.UIMask.activeSelf);
            // The includeInactive flag reads hidden texts too, so the whole content list is
            // compared in order.
            Assert.Equal(new[] { "Version 1.0", "First release." }, version.Content.GetComponentsInChildren<Text>(true).Select(t => t.text));
            Click(version.Finish);
            Assert.False(version.Panel.activeSelf || login.UIMask.activeSelf);

            var social = Find<InterfacePanelComps>();
            // QQ and WeChat share one panel; each button shows only its own group.
            Click(login.btnQQ);
            Assert.True(social.Panel.activeSelf && social.QQGO.activeSelf && !social.WeiXinGO.activeSelf && login.UIMask.activeSelf);
            Click(social.QQClose);
            Assert.False(social.Panel.activeSelf || login.UIMask.activeSelf);
            Click(login.btnWX);
            Assert.True(social.Panel.activeSelf && social.WeiXinGO.activeSelf && !social.QQGO.activeSelf);
            Click(social.WxClose);
            Assert.False(social.Panel.activeSelf);

            // Quit opens the exit prompt, not the archive prompt, on the same prompt panel.
            Click(login.Quit);
            FrameDriver.RunFor(0.5f);
            var prompt = Find<PromptBoxPanelComps>();
            Assert.True(prompt.Exit.activeSelf && !prompt.Archive.activeSelf && login.UIMask.activeSelf);
            Click(prompt.eBtnY);
            // RunFor returning false is taken as the frame loop having ended once exit is
            // confirmed.
            Assert.False(FrameDriver.RunFor(1));
        }

        [Fact]
        public void EscapeGoesToTheTopmostPanelThenToTheExitPrompt()
        {
            var world = GameHost.Start<LoginWorld>();
            var login = Find<LoginPanelComps>();
            world.Messenger.Broadcast(LoginWorldMsgID.OnClickLogin, null);
            Click(login.Version);
            var version = Find<VersionPanelComps>();
            var prompt = Find<PromptBoxPanelComps>();
            int exitPrompts = 0;
            // A listener counts exit-prompt messages, so the test can see when Escape falls
            // through to the exit.
            world.Messenger.Add(LoginWorldMsgID.PromptBox_ShowExitPanel, _ => exitPrompts++);

            // The first Escape closes only the topmost panel, Version, leaving the record list
            // under it open.
            Escape();
            Assert.False(version.Panel.activeSelf);
            Assert.True(login.RecordList.activeSelf);

            // The second Escape closes the record list, still without an exit prompt.
            Escape();
            Assert.False(login.RecordList.activeSelf);
            Assert.Equal(0, exitPrompts);

            // With no panel open, Escape sends the exit-prompt message exactly once.
            Escape();
            Assert.Equal(1, exitPrompts);
            Assert.True(prompt.PanelEffect.gameObject.activeSelf && prompt.Exit.activeSelf && login.UIMask.activeSelf);

            // Escape on the open prompt closes it rather than sending a second message.
            Escape();
            FrameDriver.RunFor(0.5f);
            Assert.Equal(1, exitPrompts);
            Assert.False(prompt.PanelEffect.gameObject.activeSelf || login.UIMask.activeSelf);
        }

        [Fact]
        public void ThreeRecordsLeaveNoNewSlotUntilOneIsDeleted()
        {
            GameHost.Reset();
            WriteRecords("A", "B", "C");
            var world = Launch();
            var login = Find<LoginPanelComps>();
            world.Messenger.Broadcast(LoginWorldMsgID.OnClickLogin, null);
            // With three saves no slot shows the new view: all three are records.
            Assert.All(Slots(login), slot => Assert.True(slot.RecordView.activeSelf && !slot.NewView.activeSelf));
            Assert.Equal(3, Slots(login).Length);

            var prompt = Find<PromptBoxPanelComps>();
            Slots(login)[1].OnClick_Destroy();
            // BtnN cancels; the file still holds all three saves.
            Click(prompt.BtnN);
            Assert.Equal(3, GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records.Count);

            Slots(login)[1].OnClick_Destroy();
            Click(prompt.aBtnY);
            // Deleting the middle save keeps A and C in order, and a new slot then fills third
            // place.
            Assert.Equal(new[] { "A", "C" }, GameRecordDatas.Decode(File.ReadAllText(GameRecordDatas.Path)).Records.Select(r => r.CurrentHero));
            RecordItemComp[] slots = Slots(login);
            Assert.Equal(3, slots.Length);
            Assert.True(slots[1].RecordView.activeSelf && slots[2].NewView.activeSelf);
        }

        [Fact]
        public void PanelsClosedByTheirButtonsLeaveEscapeToTheExitPrompt()
        {
            var world = GameHost.Start<LoginWorld>();
            var login = Find<LoginPanelComps>();
            int exitPrompts = 0;
            world.Messenger.Add(LoginWorldMsgID.PromptBox_ShowExitPanel, _ => exitPrompts++);
            world.Messenger.Broadcast(LoginWorldMsgID.OnClickLogin, null);

            // Opening Setting hides the record list.
            Click(login.Setting);
            var setting = Find<SettingPanelComps>();
            Assert.True(setting.Panel.activeSelf && !login.RecordList.activeSelf);
            Click(setting.Finish);
            Click(login.btnQQ);
            Click(Find<InterfacePanelComps>().QQClose);
            Click(login.ProductionTeam);
            Click(Find<ProductionTeamPanelComps>().BtnBack);
            // Panels closed by their own buttons must leave nothing open, so one Escape goes
            // straight to the exit prompt.
            Assert.Equal(0, exitPrompts);

            Escape();
            Assert.Equal(1, exitPrompts);
        }

        private static LoginWorld Launch()
        {
            GameObject.Find("Launcher").GetComponent<Launcher>();
            // Returns the login world once GameHost has it, after the caller has written the
            // records file.
            return GameHost.WaitFor<LoginWorld>();
        }

        /// <summary>A records file holding saves with these heroes, nothing played yet.</summary>
        private static void WriteRecords(params string[] heroes)
        {
            // LanguageIndex 2 sets the saves' language, in which the slot titles of the deletion
            // test are read.
            var datas = new GameRecordDatas { Records = new List<GameRecordData>(), LanguageIndex = 2 };
            foreach (string hero in heroes)
            {
                // Each save gets an empty scene list and a hero name, which the tests read back to
                // tell saves apart.
                datas.Records.Add(new GameRecordData { MapSceneDatas = new List<MapSceneData>(), CurrentHero = hero });
            }
            File.WriteAllText(GameRecordDatas.Path, datas.Encode());
        }

        private static RecordItemComp[] Slots(LoginPanelComps login)
        {
            // Only active slots are counted, since GetComponentsInChildren skips inactive ones by
            // default, so hidden slots drop out.
            return login.RecordList.GetComponentsInChildren<RecordItemComp>();
        }

        /// <summary>The live T, active or not, without the placeholder rule adding one.</summary>
        private static T Find<T>() where T : Component
        {
            // The first match wins, so with several components of T the order of AllLive decides
            // which one is returned.
            foreach (GameObject go in GameObject.AllLive)
            {
                if (go.TryGetComponent(out T comp))
                {
                    return comp;
                }
            }
            // Assert.Fail throws, so the null return is never reached.
            Assert.Fail("no " + typeof(T).Name);
            return null;
        }

        private static void Click(Button button)
        {
            EventSystem.Click(button.gameObject);
            // One frame after the click lets handlers and UI updates run before the caller checks
            // panels.
            FrameDriver.Step();
        }

        private static void Escape()
        {
            // Press and release each get their own frame, so the key reads as down in one frame
            // and up in the next, and one Escape acts once.
            FrameDriver.PressKey(KeyCode.Escape);
            FrameDriver.Step();
            FrameDriver.ReleaseKey(KeyCode.Escape);
            FrameDriver.Step();
        }
    }
}
