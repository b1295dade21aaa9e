using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle;
using Worlds.GameMap;
using Worlds.Login;

/// <summary>
/// The config tables shared by every world. LoadConfig reads them once at start, each through its
/// config class's own parser; until then every table is null.
/// </summary>
public static class GlobalConfig
{
    /// <summary> Soldiers by soldier type. </summary>
    public static Dictionary<string, SoldierConfig> SoldierConfigs;
    /// <summary> Battle scenes in table order. </summary>
    public static BattleSceneConfig[] BattleSceneConfigs;
    /// <summary> Heroes by soldier type. </summary>
    public static Dictionary<string, HeroConfig> HeroConfigs;
    /// <summary> Buffs by id. </summary>
    public static Dictionary<int, BuffId> BuffIds;
    /// <summary> Carts by cart level. </summary>
    public static Dictionary<int, CartConfig> CartConfigs;
    /// <summary> Wares by ware id. </summary>
    public static Dictionary<int, WaresConfig> WaresConfigs;
    /// <summary> Cart guards by guard id. </summary>
    public static Dictionary<int, GuardConfig> GuardConfigs;
    public static Dictionary<GameMapGlobalConfigKey, GameMapGlobalConfig> GameMapGlobalConfigs;
    /// <summary> Camp maps by map id. </summary>
    public static Dictionary<int, CampMapConfig> CampMapConfigs;
    /// <summary> Towers, one row per type and level. </summary>
    public static TowerConfig[] TowerConfigs;
    public static EncyclopediaSoldierConfig[] EncyclopediaSoldierConfigs;
    public static PlayerSkillListConfig[] PlayerSkillListConfigs;
    /// <summary> Audio entries by audio id. </summary>
    public static Dictionary<string, AudioConfig> AudioConfigs;
    /// <summary> Talents, one row per talent and level. </summary>
    public static TalentConfig[] TalentConfigs;
    /// <summary> Story talk lines, one row per line and language. </summary>
    public static GlobalStoryModeTalkConfig[] StoryModeTalkConfigs;
    public static Dictionary<ScoreName, ScoreConfig> ScoreConfigs;
    public static ResolutionConfig[] ResolutionConfigs;
    /// <summary> Loading-screen tips, each a text key or plain text. </summary>
    public static string[] Tips;
    public static Dictionary<PositionOperateId, PositionOperateConfig> PositionOperateConfigs;

    /// <summary> Skills keyed by GetSkillConfigKey(ID, Level). </summary>
    private static Dictionary<string, SkillConfig> _skillConfigs;
    private static HeroTalentConfig[] _heroTalentConfigs;

    /// <summary>
    /// Loads every table from its address, one after another. A missing table fails the returned
    /// task.
    /// </summary>
    public static async Task LoadConfig()
    {
        SoldierConfigs = SoldierConfig.ToDict(await load("Worlds/Battle/SoldierConfigs"));
        BattleSceneConfigs = BattleSceneConfig.ToArray(await load("Worlds/Battle/BattleSceneConfigs"));
        BuffIds = BuffId.ToDict(await load("Worlds/Battle/BuffIds"));
        TowerConfigs = TowerConfig.ToArray(await load("Worlds/Battle/TowerConfigs"));
        _skillConfigs = SkillConfig.ToDict(await load("Worlds/Battle/SkillConfigs"));
        PlayerSkillListConfigs = PlayerSkillListConfig.ToArray(await load("Worlds/Battle/PlayerSkillListConfigs"));
        StoryModeTalkConfigs = GlobalStoryModeTalkConfig.ToArray(await load("Worlds/Battle/StoryModeTalkConfigs"));
        PositionOperateConfigs = PositionOperateConfig.ToDict(await load("Worlds/Battle/PositionOperateConfigs"));

        HeroConfigs = HeroConfig.ToDict(await load("Worlds/GameMap/HeroConfigs"));
        _heroTalentConfigs = HeroTalentConfig.ToArray(await load("Worlds/GameMap/HeroTalentConfigs"));
        CartConfigs = CartConfig.ToDict(await load("Worlds/GameMap/CartConfigs"));
        WaresConfigs = WaresConfig.ToDict(await load("Worlds/GameMap/WaresConfigs"));
        GuardConfigs = GuardConfig.ToDict(await load("Worlds/GameMap/GuardConfigs"));
        GameMapGlobalConfigs = GameMapGlobalConfig.ToDict(await load("Worlds/GameMap/GameMapGlobalConfigs"));
        CampMapConfigs = CampMapConfig.ToDict(await load("Worlds/GameMap/CampMapConfigs"));
        EncyclopediaSoldierConfigs = EncyclopediaSoldierConfig.ToArray(await load("Worlds/GameMap/EncyclopediaSoldierConfigs"));
        AudioConfigs = AudioConfig.ToDict(await load("Worlds/GameMap/AudioConfigs"));
        TalentConfigs = TalentConfig.ToArray(await load("Worlds/GameMap/TalentConfigs"));
        ScoreConfigs = ScoreConfig.ToDict(await load("Worlds/GameMap/ScorePart/ScoreConfigs"));

        ResolutionConfigs = ResolutionConfig.ToArray(await load("Worlds/Login/ResolutionConfigs"));
        Tips = toTips(await load("Worlds/Tips"));
    }

    /// <summary>
    /// The skill's config at this level, or null when the table has no such row.
    /// </summary>
    public static SkillConfig GetSkillConfig(SkillNames id, int level = 1)
    {
        _skillConfigs.TryGetValue(GetSkillConfigKey(id, level), out SkillConfig config);
        return config;
    }

    /// <summary>
    /// Key of a skill row: the id's number and the level, e.g. "1021_1".
    /// </summary>
    public static string GetSkillConfigKey(SkillNames id, int level)
    {
        return $"{(int)id}_{level}";
    }

    /// <summary>
    /// The hero's talent in row id at level index, or null when none matches.
    /// </summary>
    public static HeroTalentConfig GetHeroTalentConfig(string soldierType, int id, int index)
    {
        return Array.Find(_heroTalentConfigs, t => t.SoldierType == soldierType && t.ID == id && t.Index == index);
    }

    private static async Task<string> load(string key)
    {
        TextAsset asset = await Addressables.LoadAssetAsync<TextAsset>(key).Task;
        return asset.text;
    }

    /// <summary>
    /// The tip table skips 4 header lines like the others; the first cell of each line is a text id.
    /// </summary>
    private static string[] toTips(string csvText)
    {
        string[] lines = StringHelper.ToCsvLines(csvText);
        string[] tips = new string[lines.Length - 4];
        for (int i = 0; i < tips.Length; i++)
        {
            tips[i] = lines[i + 4].Trim().Split(',')[0];
        }
        return tips;
    }
}
