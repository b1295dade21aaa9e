/*
 * Declares battle enums: an internal four-direction type, ballistic path kinds and numeric keys
 * for the battle global config.
 */
namespace Worlds.Battle
{
    internal enum AniType
    {
        ARight = 0,
        ALeft = 1,
        AUp = 2,
        ADown = 3,
    }

    public enum BallisticType
    {
        None = 0,
        Beline = 1,
        Parabola = 2,
        TargetPoint = 3,
        Missile = 4,
    }

    /// <summary>
    /// The values are fixed and have gaps. They are the keys read from BattleWorld.GlobalConfig, as
    /// DestroySpine does for SoldierDeadbodyHideTime, so changing a number changes which entry gets
    /// read.
    /// </summary>
    public enum BattleGlobalConfigKeys
    {
        SoldierDeadbodyShowTime = 2,
        SoldierDeadbodyHideTime = 3,
        SoldierBloodstainShowTime = 4,
        SoldierBloodstainHideTime = 5,
        ArrowShowTime = 6,
        ArrowHideTime = 7,
        ArrowHitRange = 8,
        FarNearChangeSpace = 9,
        GameOverShowDelay = 10,
        DispatchBounty = 11,
        SoldierBuild_PathCount_1_Weight = 14,
        SoldierBuild_PathCount_2_Weight = 15,
        SoldierBuild_PathCount_3_Weight = 16,
        PlayerSkill_Meteorite_CD_Weight = 17,
        PlayerSkill_Mercenary_CD_Weight = 18,
        MainHero_KeyCode = 19,
        SoldierGroupLocalPos_2 = 20,
        SoldierGroupLocalPos_3 = 21,
        SoldierBuild2_PathCount_2_Weight = 22,
        SoldierBuild2_PathCount_3_Weight = 23,
        MercenaryCount = 24,
        SoldierBuild_Start_KeyCode = 25,
        SellTowerWeight = 26,
        NightRaidBounty = 27,
        HeroExpStatistics = 28,
        SandStormHitLose = 29,
    }
}
