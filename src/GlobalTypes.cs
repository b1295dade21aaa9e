/*
 * Declares global gameplay enums: miss reasons, comparison kinds, mouse modes, render layers,
 * terrain kinds and wind directions.
 */
using System;

public enum AttackTargetMissType
{
    None = 0,
    Weather = 1,
    TargetDodge = 2,
    PreditMiss = 3,
    PassiveMiss = 4,
    /// <summary>
    /// An alias with the same value 0 as None, so a switch cannot have case labels for both.
    /// </summary>
    Normal = None,
}

public interface ITerrainType
{
    TerrainType GetTerrainType();
}

public enum MathType
{
    Than = 0,
    Less = 1,
    Equal = 2,
}

public enum MouseMode
{
    None = 0,
    BtnLDown = 1,
    BtnRDown = 2,
    Skill_FireRain = 3,
    Skill_Support = 4,
    NotEnter = 5,
}

public enum RenderType
{
    最底层 = 0,
    特殊塔 = 1,
    陆地单位 = 2,
    树 = 3,
    塔上兵 = 4,
    飞行单位 = 5,
    特效 = 6,
    弹道 = 7,
    顶部桥 = 8,
    山洞隧道 = 9,
    飞行英雄 = 10,
    桥1 = 11,
    桥下兵 = 12,
    地上特效 = 13,
    大表哥 = 14,
    毒雾 = 15,
    /// <summary>
    /// These aliases share the values of the first, second, third and fifth layers.
    /// </summary>
    Bottom = 最底层,
    Top = 特殊塔,
    SoldierFloor = 陆地单位,
    SoldierTower = 塔上兵,
}

public enum TerrainType
{
    /// <summary>
    /// Each value is a distinct single bit, so terrain kinds can be combined and tested as a bit
    /// mask.
    /// </summary>
    河流湖泊海面 = 1,
    悬崖 = 2,
    树林 = 4,
    隧道 = 8,
    桥 = 16,
    建筑群 = 32,
    道路 = 64,
    水中道路 = 128,
}

public enum TerrainTypeObj
{
    /// <summary>
    /// Same names and values as TerrainType, so casting between the two keeps each value.
    /// </summary>
    河流湖泊海面 = 1,
    悬崖 = 2,
    树林 = 4,
    隧道 = 8,
    桥 = 16,
    建筑群 = 32,
    道路 = 64,
    水中道路 = 128,
}

public enum WindDirection
{
    E = 0,
    W = 1,
    North = 2,
    South = 3,
    EastNorth = 4,
    EastSouth = 5,
    WestNorth = 6,
    WestSouth = 7,
}
