using System;
using UnityEngine;

namespace Worlds.GameMap
{
    /// <summary>
    /// 游戏场景模式
    /// [Tip]：此枚举用于打开对应场景,
    /// [Tip]：更改时，请检查打开场景前，是否检查了英雄阵容情况。
    /// </summary>
    [Serializable]
    public enum SceneMode
    {
        /// <summary>
        /// The values start at 1, so default(SceneMode) is 0 and opens no scene. The type is marked
        /// Serializable, so a stored number keeps its meaning only if these values stay fixed.
        /// </summary>
        Default = 1, //默认
        Hero = 2,//英雄
        Steel = 3,//钢铁
        Loop = 4,//循环
        NightRaid = 5,//夜盗
    }

    public enum ShowType
    {
        /// <summary>
        /// Numbering differs from SceneMode: NightRaid is 3 here and 5 there, and there is no Loop.
        /// Map between the two by name.
        /// </summary>
        Dif,//难度
        Hero,//英雄
        Steel,//钢铁
        NightRaid,//夜盗
    }

    /// <summary>
    /// 图鉴页签类型
    /// </summary>
    public enum EncyclopediaPanelType
    {
        Soldier = 0,//士兵
        Tower = 1,//箭塔
    }

    public enum ScoreType
    {
        /// <summary>
        /// Values are explicit and run from 0 to 22 without gaps.
        /// </summary>
        None = 0, //无
        SceneStar = 1, //场景星星变化
        NewSoldierTip = 2, //新兵解锁提示区域变化
        SingleSceneSkillCast = 3, //单场景技能释放无暗杀之凯尔特，填存储字段名
        SingleSceneBuildTower = 4, //单场景建造箭塔没调度布谷鸟，填存储字段名
        BuildTower = 5, //布谷鸟，箭塔建造，填存储字段名
        Dispatch = 6, //走失的雷阿夫，连续调度队伍，直接丢具体时间
        SingleDispatch = 7, //独立连队，单波次队伍不超过10，不丢ID，服务器获得对应ID
        KillSoldier = 8, //铁铲之夜，猎杀士兵,填存储字段名
        SellTower = 9, //未雨绸缪，出售箭塔，填存储字段名
        BarracksMove = 10, //不寻常,建设工程车 移动兵营，填存储字段名
        EachDispatch = 11, //诱饵，每波次触发敌方调度，不丢ID，取存储字段名
        HeroLevel = 12, //初级英雄，士兵等级（IDP==售卖商资源）
        HireSoldier = 13, //诡计大师，雇佣中的Animal精灵，填存储字段名
        Win = 14, //胜利，获得胜利
        GetStar = 15, //收获，获得任意星星
        Battle = 16, //战斗，任意场景数读档
        EasterEgg = 17, //注定，场景研究所发生数变化
        SKill_4005_Miss = 18, //m，牢笼塔技能技能触控未命中，不丢ID，取存储字段名
        Kill_ZhuFuZhanShi = 19, //咒Z，天赋击杀咒魔战士触发数变化
        GameTime = 20, //Amount，累计游戏时间
        WinScene = 21, //WinScene
        Kill_YiXingHuangHou = 22,
    }

    /// <summary>
    /// 游戏地图全局配置键
    /// </summary>
    public enum GameMapGlobalConfigKey
    {
        /// <summary>
        /// The keys are implicit 0 to 3 in declaration order.
        /// </summary>
        Star_1_Range,//一星范围
        Star_2_Range,//二星范围
        Star_3_Range,//三星范围
        CampAnimatorTime,//扎营动画时间
    }

    public enum ScoreName
    {
        /// <summary>
        /// Unlocks use negative ids, so they cannot collide with the achievement numbers. Gaps at
        /// 2, 4, 11, 14, 19-22, 25 and 34-39 are left unused.
        /// </summary>
        UnlockSoldier = -1,

        UnlockTower = -2,

        //key不要改    key 名也不要改  在主界面会用到
        /// <summary>
        /// 初露锋芒
        /// </summary>
        FirstBlood = 0,

        /// <summary>
        /// 完美主义
        /// </summary>
        Perfectionism = 1,

        /// <summary>
        /// 流星
        /// </summary>
        Meteor = 3,

        /// <summary>
        /// 全知
        /// </summary>
        Omniscient = 5,

        /// <summary>
        /// 不一样的烟火
        /// </summary>
        NineStar = 6,

        /// <summary>
        /// 闪闪星
        /// </summary>
        StarsShine = 7,

        /// <summary>
        /// 闪光星
        /// </summary>
        BrightStar = 8,

        /// <summary>
        /// 建设工具
        /// </summary>
        Constructor = 9,

        /// <summary>
        /// 此起彼伏
        /// </summary>
        Variety = 10,

        /// <summary>
        /// 武装到牙齿
        /// </summary>
        Belligerent = 12,

        /// <summary>
        /// 新手建筑师
        /// </summary>
        NewArchitect = 13,

        /// <summary>
        /// 建筑师
        /// </summary>
        Architect = 15,

        /// <summary>
        /// 开路先锋
        /// </summary>
        ClearTheRoad = 16,

        /// <summary>
        /// 基础设施
        /// </summary>
        Infrastructure = 17,

        /// <summary>
        /// 维护生态
        /// </summary>
        ProtectTheEcology = 18,

        /// <summary>
        /// 建设大师
        /// </summary>
        ConstructionMaster = 23,

        /// <summary>
        /// 我有一个问题
        /// </summary>
        Worry = 24,

        /// <summary>
        /// 指挥者
        /// </summary>
        Conductor = 26,

        /// <summary>
        /// 内乱
        /// </summary>
        CivilStrife = 27,

        /// <summary>
        /// 急不可待
        /// </summary>
        ImpatientToWait = 28,

        /// <summary>
        /// 战争就是这样
        /// </summary>
        WarIsLikeThis = 29,

        /// <summary>
        /// 大灾难
        /// </summary>
        Cataclysm = 30,

        /// <summary>
        /// 战争艺术
        /// </summary>
        ArtOfWar = 31,

        /// <summary>
        /// 烽火传令
        /// </summary>
        FlameOrder = 32,

        /// <summary>
        /// 战争贸易
        /// </summary>
        WarTrade = 33,

        /// <summary>
        /// 代代相传
        /// </summary>
        HandedDown = 40,

        /// <summary>
        /// 永远
        /// </summary>
        Forever = 41,

        /// <summary>
        /// 英雄不朽
        /// </summary>
        HeroImmortality = 42,

        /// <summary>
        /// 可汗
        /// </summary>
        Khan = 43,

        /// <summary>
        /// 西域
        /// </summary>
        WesternRegions = 44,

        /// <summary>
        /// 最后的幸存者
        /// </summary>
        FinalSurvivor = 45,
        
        /// <summary>
        /// 伪神
        /// </summary>
        FalseGod = 46,
        
        /// <summary>
        /// 分裂帝国
        /// </summary>
        DividedEmpire = 47,
        
        /// <summary>
        /// 丝绸之路
        /// </summary>
        TheSilkRoad = 48,

        /// <summary>
        /// 先锋
        /// </summary>
        HeroicRoad = 49,
        
        /// <summary>
        /// 精英
        /// </summary>
        EliteRoad = 50,
        
        /// <summary>
        /// 先驱
        /// </summary>
        RoadPioneer = 51,
        
        /// <summary>
        /// 西门和潘
        /// </summary>
        XiMenAndPan = 52,

        /// <summary>
        /// 英雄忠诚
        /// </summary>
        heroloyal = 53,
    }

    /// <summary>
    /// 成就判定项类型: the number in field 0 of each '|'-separated rule of ScoreConfig.Rule.
    /// </summary>
    public enum AchievementRuleType
    {
        Star = 1,//星数
        NewSoldierTip = 2,//新兵提示
        SkillCastCount = 3,//技能释放次数
        BuildTowerCount = 4,//本场建塔数
        BuildTowerCount2 = 5,//累计建塔数
        DispatchCount = 6,//出兵次数
        DispatchOneTime = 7,//限时出兵次数
        KillSoldier = 8,//击杀士兵
        SellTower = 9,//卖塔
        BarracksMove = 10,//移动兵营
        WaveWithOutDispatch = 11,//每波都提前出兵
        HireSoldierCount = 12,//雇佣士兵
        HeroLevelAndUnlock = 13,//英雄等级
        LevelPassTime = 14,//通关
        SceneStar = 15,//本场星数
        CompleteDifficultyAndMode = 16,//完成难度与模式
        EasterEgg = 17,//彩蛋
        NeverBeenHit = 18,//无暇魔女
        ZhuFuZhanShi = 19,//主父战士
        OneWeekHuman = 20,//体验一周人类
        SceneStarCount = 21,//鲍鲍奖励
        UnlockAllDungeons = 22,//逐火者
    }

    /// <summary>
    /// 游戏地图世界消息枚举
    /// </summary>
    public enum GameMapWorldMsgID
    {
        /// <summary>
        /// Every value is implicit from 0. Inserting or reordering a member renumbers all members
        /// after it.
        /// </summary>
        OpenTalentPanel, //打开天赋树界面
        PointerEnterTalentItem, //鼠标进入天赋树节点
        PointerExitTalentItem, //鼠标离开天赋树节点
        ClickTalentItem, //点击天赋树节点
        ResetTalentTree, //重置天赋树
        OpenSettingPanel, //打开设置界面
        CloseSettingPanel, //关闭设置界面
        OpenDifficultyPanel,//打开难度选择界面
        DiffiucltySelect,//难度选择
        OpenBookPanel,//打开图书界面
        CloseBookPanel,//关闭图书界面
        Book_ShowTowerPanel,//打开箭塔面板
        Book_ShowSoldierPanel,//打开士兵面板
        Book_SelectTower,//点击箭塔条目
        Book_SelectSoldier,//点击士兵条目
        Score_ClosePanel,//关闭成就界面
        Score_OpenPanel,//打开成就界面
        GameModeSelect_SwitchMode, //切换模式
        GameModeSelect_SwitchDiffiuclty, //切换难度
        GameModeSelect_OpenPanel, //打开选择界面
        GameModeSelect_ClosePanel, //关闭选择界面
        GameModeSelect_Join,//开始战斗
        Talent_Cancel,//取消
        Talent_Close,//关闭研究所
        CartToTalent_Close,// 从运巢车关闭研究所
        DiffiucltySelect_Hide, //隐藏难度选择
        OnBackKey,//返回键
        
        MainUIMaskOpen,//遮罩开
        MainUIMaskClose,//遮罩关
        
        OpenHeroPanel, //打开英雄界面
        PointerEnterHeroItem, //鼠标进入英雄树节点
        PointerExitTHeroItem, //鼠标离开英雄树节点
        ClickHeroItem, //点击英雄树节点
        HeroHall_Close,//关闭英雄堂界面
        HeroHall_Select,//选中可选英雄
        ResetHeroPoint,//重置英雄点数
        HeroHall_View,//查看英雄
        FixHeroPoint,//修改英雄加点

        OpenHelpPanel,//打开帮助界面

        OpenCampPanel,//打开扎营界面
        CloseCampPanel,//关闭打开界面

        OpenCartPanel,//打开运巢车界面
        CloseCartPanel,//关闭运巢车界面
        CloseViewCartPanel,//关闭查看运巢车界面
        CartPanel_Select,//选择建设
        CartPanel_Upgarde,//点击扩大运输队
        CartPanel_View,//点击查看运输队
        CartPanel_Tip,//点击查看提示

        OpenGuardPanel,//打开护送中心界面
        CloseGuardPanel,//关闭护送中心界面
        CloseViewGuardPanel,//关闭查看护送中心界面
        GuardPanel_Select,//选择运输 护送兵
        GuardPanel_Upgarde,//点击提升护送兵
        GuardPanel_View,//点击查看护送兵
        GuardPanel_Tip,//点击查看提示

        OpenEquipPanel, //打开装备界面
        CloseEquipPanel, //关闭装备界面

        Equip_View, //查看
        BtnEquip, //装备
        BtnEquipRemove, //移除
        Equip_Select_Ready,//选中可选装备
        FixEquipPoint,//龙首功能--修改点击事件
        /// <summary>
        /// 优化按钮返回 5.31
        /// </summary>
        Clickbuild_Camp,
        /// <summary>
        /// 3D交互：进入装备/交易所或护送中心
        /// </summary>
        Enterbuild_Camp,
        /// <summary>
        /// 3D交互：离开装备/交易所或护送中心
        /// </summary>
        Exitbuild_Camp,
        /// <summary>
        /// 3D交互：按钮打开
        /// </summary>
        Openscene_Camp,
        /// <summary>
        /// 按钮关闭
        /// </summary>
        Closescene_Camp,
        /// <summary>
        /// 3D交互：点击白天按钮 
        /// </summary>
        ClickDay_Camp,
        /// <summary>
        /// 3D交互：点击黑夜
        /// </summary>
        ClickNight_Camp,
        /// <summary>
        /// 3D交互：点击地图上的按钮
        /// </summary>
        ClickMapItem_Camp,
    }
}
