using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle
{
    /// <summary>
    /// 枚举:阵营
    /// </summary>
    public enum Faction
    {
        /// <summary>
        /// Other is 0, so a Faction field that was never assigned reads as Other, not as either
        /// side.
        /// </summary>
        Other = 0,/*其它*/
        Offensive = 1,/*进攻方*/
        Defender = 2/*防守方*/
    }

    public enum SoldierSortType
    {
        SelfDistance = 0,/*自身与目标距离*/
        EndPoint = 1,/*进攻方结束点距离*/
    }

    public interface IFaction
    {
        Faction Faction { get; }
    }

    /// <summary>
    /// 枚举:移动类型
    /// </summary>
    public enum MovingType
    {
        None = 0,
        Stop = 1,/*行军静止> 施法,开局等 */
        Walk = 2,/* 陆地 > 士兵行走,静止*/
        Invisible = 3,/*魔法*/
        Swim = 4,/*游水 > 士兵行走,静止*/
        Fly = 5,/* 飞行 > 士兵飞行，静止*/
        Sneak = 6,/*潜行（暂无）重定向> 投技能 */
        Plunge = 7,/* 冲锋（暂无 投技能*/
        Teleport = 8,/*拖曳（暂无镇魂四方阵 投技能*/
        /// <summary>
        /// No member has the value 9; Climb_DOWN jumps from Teleport = 8 to 10.
        /// </summary>
        Climb_DOWN = 10,/* 悬崖下坡 悬崖上坡 > 士兵攀爬，静止*/
        Corridor = 11,/* 藤蔓士兵攀爬，静止*/
	}

    /// <summary>
    /// 枚举:移动状态
    /// </summary>
    public enum MovingState
    {
        /// <summary>
        /// None is -1 and Stop is 0, so default(MovingState), for example a fresh field, means Stop
        /// rather than None.
        /// </summary>
        None = -1,
        Stop = 0, // 停止
        PathMove = 1, // 基于 行军 移动
        ForceMove = 2, // 被动 移动 
        Skill = 3, // 释放技能中
    }

    public interface IDirection
    {
        Vector3 Direction { get; set; }
    }

    /// <summary>
    /// 子弹移动曲线
    /// </summary>
    public interface IBulletMove
    {
        Transform Bullet_T { get; set; }
        Vector3 StartPoint { get; set; }
        bool IsComplete();
        void LogicUpdate(float deltaTime);
        /// <summary>
        /// The callback receives the mover itself, so one handler can serve several bullets and
        /// still tell which one finished.
        /// </summary>
        System.Action<IBulletMove> Complete { get; set; }
    }

    public enum SkillOrbit
    {
        /// <summary>
        /// Teleport is 0, so an unset SkillOrbit reads as Teleport.
        /// </summary>
        Teleport = 0,
        Beeline = 1,
        Parabola = 2,
        Round = 3
    }

    /// <summary>
    /// 枚举:世界消息ID
    /// </summary>
    public enum BattleWorldMsgID
    {
        /// <summary>
        /// Members up to BuildOperate_BuildingOver take implicit values 0 to 9. Values 10 to 32 are
        /// free before the explicit block, so inserting a member here shifts only these ten.
        /// </summary>
        BuildOperate_ShowPanel,
        BuildOperate_HidePanel,
        BuildOperate_BuildTower,
        BuildOperate_BuilderSell,

        PositionOperate_ShowPanel,/*进入位置操作阶段*/
        BuildOperate_LevelUp,/*升级*/

        BuildOperate_CastSkill,/*进入放技能*/
        BuildOperate_BuySoldier,/*进入招士兵*/
        BuildOperate_ResetUI, /*刷新UI界面*/

        BuildOperate_BuildingOver,/*工程车建设完毕*/


        /// <summary>
        /// From here to WorldUpdate every value is explicit, running 33 to 63. Keep each number
        /// unique, because C# accepts two names with one value without complaint.
        /// </summary>
        ArcherTowerKill = 33,/*弓箭塔触发比率击杀*/
        BarracksTowerAttack = 34,/*女采触发攻击*/
        ArtilleryTowerAttack = 35,
        CasterTowerKill = 36,
        ArcherCrit = 37,
        OtherCrit = 38,
        ZhongNanTianShi = 39,
        DaMoDaoShi = 40,
        ElectricShock = 41,
        PoJiaYiJi = 42,
        AttackOtherMiss = 43,/* 没有击中 */
        PositionOperate_HidePanel = 44,/*隐藏位置操作面板*/
        PositionOperate_OutArea = 45,/* <位置操作:超内部移动范围>*/
        EasterEgg = 46,/*触发彩蛋*/
        Soldier_Create = 47,/*士兵出生*/
        Soldier_Death = 48,/* 士兵死亡 */
        CorpseDisappear = 49,/* 尸体消失 */
        Soldier_Change = 50,/* 士兵改变 */
        BullteAttack = 51,//子弹命中
        SoldierEnterDefensiveCore = 52,//士兵进入防守核心点
        SoldierBuilder_Start = 53,//工程车出生
        GamePause = 54,//游戏暂停
        GameUnpause = 55,//游戏继续
        ShowGameOverPanel = 56,//异常中断时显示结束界面
        Hero_Select = 57,//允许玩家选中英雄
        Hero_Unselect = 58,//不允许玩家选中英雄
        Hero_MoveSkillCast = 59,/*进入英雄移动技能施法*/
        Hero_JianZhenHit = 60,
        Hero_FuYinBaoYang = 61,
        GoldChanged = 62,/*交易金额发生变化*/
        WorldUpdate = 63, //世界内容发生变化

        /// <summary>
        /// Numbering is implicit again and counts on from WorldUpdate = 63. PlayerSkill_Select is
        /// therefore 64 and StoryMode_UnlockYanBing ends at 92. Inserting or moving any member
        /// below renumbers every member after it.
        /// </summary>
        PlayerSkill_Select,/*进入玩家技能*/
        PlayerSkill_Cast,/*进入玩家放技能*/

        SoldierBuilder_ShowTip, /*显示工程车UI提示*/
        SoldierBuilder_HideTip, /*隐藏工程车UI提示*/
        NewTip_ShowSoldierBox, /*显示新兵解锁提示*/
        NewTip_HideSoldierBox, /*隐藏新兵解锁提示*/

        Score_UnlockSoldier,

        Setting_ShowPanel,//游戏中打开设置界面的时候显示这个按钮
        Setting_HidePanel,//游戏中设置界面关闭的时候隐藏这个按钮

        SoldierInfo_ShowSoldier, //显示士兵信息
        SoldierInfo_ShowTower, //显示箭塔详细信息
        SoldierInfo_Hide, //点击屏幕，隐藏详细信息面板

        /*位置操作*/
        BuildOperate_EnterItem,
        BuildOperate_ExitItem,

        /*位置操作:在内部移动范围内*/
        PositionOperate_InArea,
        Trigger_OpenHideRoad_NoSoldier,

        /*返回键*/
        OnBackKey,

        GameReadyComplete, //战斗启动完成

        /*剧情模式*/
        StoryMode_ShowTalk,
        StoryMode_HideTalk,
        NightRaid_StealComplete,//夜盗成功
        SoldierBuildTurnChanged, //士兵建造轮次变化
        StoryMode_UnlockSkill, //解锁技能
        StoryMode_LockSkill, //锁定技能
        SoldierBuildTurnEnd, //士兵建造轮次结束
        Hero_ExpStatistics, //英雄经验统计
        Hero_LevelUpdate, //英雄等级更新
        
        StoryModeCreateHero,

        StoryMode_UnlockYanBing, //解锁燕兵
    }

    /// <summary>
    /// 枚举:尸体状态
    /// </summary>
    public enum CorpseState
    {
        None = 0,
        InResurrection = 1, //复活中
        AfterResurrection = 2, //活了
    }

    /// <summary>
    /// 枚举:伤害类型
    /// </summary>
    public enum DamageType
    {
        /// <summary>
        /// No member is 0, so default(DamageType) matches no name. Physics, Magic and Real are 1, 2
        /// and 3, the same numbers as in PowerType. ResistanceType also uses 1 and 2 for Physics
        /// and Magic, so a cast between these enums keeps its meaning only while the numbers stay
        /// aligned.
        /// </summary>
        Physics = 1,/*物理*/
        Magic = 2,/*魔法*/
        Real = 3/*真实*/
    }

    /// <summary>
    /// 枚举:攻击能力类型
    /// </summary>
    public enum PowerType
    {
        /// <summary>
        /// Numbered to mirror DamageType; change both together.
        /// </summary>
        Physics = 1, /*物理*/                   
        Magic = 2,/*魔法*/                   
        Real = 3/*真实*/                 
    }

    /// <summary>
    /// 枚举:属性类型
    /// </summary>
    public enum BuffType
    {
        /// <summary>
        /// Numbers are explicit and have gaps at 9, 39 and 40. A new buff needs a number that is
        /// not already used in this list.
        /// </summary>
        None = 0,/*无*/
        AttackRange = 1,/*攻击范围*/                                                
        AttackRange2 = 2,/*攻击范围*/
        AttackPower = 3,/*攻击力*/                            
        AttackPower2 = 4,/*攻击力*/
        Velocity = 5,/*速度B-0=速度*/                
        Velocity_Plus = 6,/*移动速度*/
        Velocity_Subtract = 7,/*速度B:减速=%比,0-1之间：%比,>1 = 减速*/
        AttackSpeed = 8,/*攻速*/

        Armor= 10,/*护甲B-0=护甲*/                  
        Armor2 = 11,/*护甲B-0=护甲*/ 
        HP= 12,/*血量*/                                
        HP2 = 13,/*血量*/ 
        HPRecovery= 14,/*血量回复力*/                  
        AttackHPRecovery = 15,/*攻击恢复血量*/
        SkillCD = 16,/*技能冷却时间*/
        Dodge = 17,/*闪避率*/
        Crit = 18,/*暴击率*/
        Bounty = 19,/*奖励*/

        Vulnerable = 20,/*易伤*/         
        MagicResistance = 21,/*魔抗*/        
        Silence = 22,/*沉默*/
        ArtilleryImmunity = 23,/*抗炮*/
        KillImmunity = 24,/*免死*/
        Invincible = 25,/*无敌*/
        Imprison = 26,/*禁锢*/

        Burn = 27,/*燃烧*/
        Poisoning = 28,/*中毒*/
        Dizziness = 29,/*眩晕*/
        Bleed = 30,/*流血*/

        Corrode = 31,/*腐蚀*/
        Curse = 32,/*诅咒*/
        Threaten = 33,/*威胁*/

        Freeze = 34,/*冻结*/
        CastInStone = 35,/*石化*/
        Palsy = 36,/*麻痹*/
        Injured = 37,/*受伤*/
        Invisible = 38,/*隐身*/

        /// <summary>
        /// 39 and 40 are skipped, so RangeImmunity is 41.
        /// </summary>
        RangeImmunity = 41,/*范围免疫*/

        HPRecovery2 = 42,/*血量回复力(需计算)*/
        BossBuff = 43,/*Boss buff*/
        DotDebuff = 44,/*dot持续伤害*/
        HurtAddHp = 45,
        HPRecoverScale = 46, /*HP恢复倍率*/
        AttackHit = 47,/*攻击必中*/
    }

    public enum PrefabType
    {
        /*动画*/
        Spine = 0,

        /*效果*/
        Buff = 1,

        /*子弹*/
        Bullet = 2,

        /*警示圈*/
        SoldierAlert = 3,

        /*选择光圈*/
        SelectAperture = 4,

        /*随机移动点*/
        RandomRoadPoint = 5,

        /*进攻目标*/
        GoodBase = 6,

        /*移动边界*/
        Bound = 7,

        /*其它*/
        Other = 8,
    }

    public enum BoomStartType
    {
        /// <summary>
        /// The values start at 1, so default(BoomStartType) is 0 and names no start point.
        /// </summary>
        Custom = 1, // 自定义
        TargetFoot = 2, // 目标根节点
        TargetAttackPoint = 3, // 目标受击点
    }

    public enum BoneNode
    {
        /// <summary>
        /// BoneNode and BuffNode share the same names and numbers 1 to 3, so a cast between them
        /// maps Head to Head. A value of 0 is neither.
        /// </summary>
        Head = 1,
        Body = 2,
        Foot = 3,
    }

    public enum BuffNode
    {
        Head = 1,
        Body = 2,
        Foot = 3,
    }

    /// <summary>
    /// 死亡原因类型
    /// </summary>
    public enum DeathType
    {
        /// <summary>
        /// None is 0, so a DeathType that was never assigned reads as None.
        /// </summary>
        None = 0, //非正常死亡

        OtherKill = 1,//死亡方可复活
        OtherKillNoCorpse = 2,//死亡方不可复活

        //武魔道士（瞬间死亡 有技能尸体）
        ToEnd = 3,  //抵达终点死亡

        //清兵管家（死亡无尸体）
        TowerSell = 4,  //售卖箭塔死亡

        TimeEnd  = 5, //时间到了死亡

        //BOSS死亡 结束战斗 清兵管家
        BossDeath = 6,

        SkillKill = 7,//技能击杀
        MASSACRE = 8,//夜盗屠杀
        COUNTERATTACK = 9,//夜盗反击
    }

    public enum Env
    {
        /// <summary>
        /// DEV is implicitly 0 and is the default value.
        /// </summary>
        DEV,
        TEST,
        BETA,
        PUBLIC,
    }

    #region 配置枚举

    /// <summary>
    /// 枚举:想让谁放技能
    /// </summary>
    public enum SkillAttackType
    {
        /// <summary>
        /// Values are implicit, 0 to 8 in declaration order. Reordering renumbers them.
        /// </summary>
        None,
        FarCommonAttack, //远程普通攻击
        NearCommonAttack,//近战普通攻击
        FarSkill,//远程技能
        NearSkill,//近战技能
        Idle,//待机
        Summon,   //召唤 1006
        NightRaid,//夜盗
        DeathRelease,//死亡释放
    }

    /// <summary>
    /// 枚举:技能类型
    /// </summary>
    public enum SkillType
    {
        Move = 0,
        Control = 1,
        Buff = 2,
        Create = 3,
        Change = 4
    }
    /// <summary>
    /// 枚举:怪物动作
    /// </summary>
    public enum SoldierAnimState
    {
        /// <summary>
        /// Values run without gaps from 0 to 31.
        /// </summary>
        None = 0,
        Create = 1,
        Fly = 2,//飞行
        Walk = 3,//行走
        Swim = 4,//游泳
        Run = 5,//跑
        AttackMelee = 6,//近战攻击
        AttackThrow = 7,//远程攻击
        DirectedSkill_Ready = 8,//技能特效支援1
        DirectedSkill_Charge = 9,
        DirectedSkill_Cast = 10,
        DirectedSkill_Finish = 11,
        Idle = 12,//待机
        Restrain = 13,//被控制
        Death = 14,//死亡
        Deadbody = 15,
        Revive = 16,//复活
        Idle_1 = 17, //待机1
        Idle_2 = 18,//待机2
        IdleRemote = 19, //远程待机 默认用不到
        Farewell = 20,//桥梁告别
        Climb = 21,//攀爬
        Invisible = 22,//隐身
        SkillDeath = 23,//技能死亡
        Climb2Walk = 24,
        Walk2Climb = 25,
        Swim2Walk = 26,
        Walk2Swim = 27,
        Death_Water = 28,
        Appear = 29,//出生
        Berserk = 30,//狂暴（有远程攻击技能时的待机）
        MoveB = 31,//移动B
    }
    /// <summary>
    /// 士兵动作数据
    /// </summary>
    public struct SoldierAnimStateData
    {
        /// <summary>
        /// A default instance has State None, with Loop and ToIdle both false.
        /// </summary>
        public SoldierAnimState State;
        public bool Loop;
        public bool ToIdle;
    }
    /// <summary>
    /// 枚举:技能特效动作
    /// </summary>
    public enum SoldierLifeCycle
    {
        None = 0,
        Ready = 1,
        Charge = 2,
        Cast = 3,
        Finish = 4,
        Create = 5,
    }

    /// <summary>
    /// 枚举:技能名字
    /// </summary>
    public enum SkillNames
    {
        /// <summary>
        /// Values are explicit and not in order. They span 105-108, 201-234, 301, 502-505,
        /// 1002-1112, 2011-2153, 3000-3004, 4001-4008 and 9999. Check a new skill's number against
        /// the whole list, since a duplicate value compiles without warning. HeroSkill is -1, the
        /// only negative value.
        /// </summary>
        None = 0,
        Empty = 0,//未填id，与None相同
        MeleeAttack_Defender = 201,
        MeleeAttack_Offensive = 301,
        Archer1Attack = 202,
        Artillery1Attack = 203,
        Caster1Attack = 204,
        ArcherAttack = 205,
        YongBingFar = 206,
        MagicAttack = 207,
        VulcanAttack = 208,
        WhiteAttack = 209,
        BlackAttack = 210,
        Caster5Attack = 211,
        AttackThrow = 212,
        AttackLance = 213,//长矛攻击
        AttackSpear = 214,//长枪攻击
        Archer5Attack = 215,
        Artillery5Attack = 216,
        AirshipAttack = 217,
        AirshipMovement = 218,
        Caster4Attack = 219,
        Archer2Attack = 220,
        Archer3Attack = 221,
        Archer4Attack = 222,
        Caster2Attack = 223,
        Caster3Attack = 224,
        Artillery2Attack = 226,
        Artillery3Attack = 227,

        GhostAttack = 233,
        Skill_ZuoXianWang_1 = 2011,// 陆地
        Skill_ZuoXianWang_2 = 2012,// 水面
        Skill_TuLuZhe_1 = 2013,

        IdleAnim_1 = 3001,//除锁链女巫外士兵默认第一待机动画
        IdleAnim_2 = 3002,//除锁链女巫外士兵随机第二待机动画
        IdleAnim_3 = 3003,//迷烟行者第三待机动画

        Archer_PrecisionShooting = 2031,
        Archer_FlameArrow = 2032,
        Barracks_Rebound = 2041,
        Barracks_ThreeCircle = 2042,
        Barracks_Shield = 2043,
        Caster_ElectricShock = 2051,
        Caster_Summon = 2052,//召唤
        Artillery_Incendiary = 2061,
        Artillery_Behead = 2062,
        AttackedChar_1 = 105,/*被攻击人*/
        HeroExpStatistics = 106,
        MovingTypeSwitch = 107,
        TerrainMovingAnim = 108,
        Burn = 9999,
        Relive_1 = 502,
        Relive_2 = 503,
        //囚笼塔
        ImprisonTower_1 = 504,
        Relive_3 = 505,
        ShunYi = 1002,
        YinXing = 1003,
        KuiLeiZhaoHuan = 1004,
        FuHuo = 1006,
        BianXing = 1007,

        ShiBao = 1010,
        ShenHuo = 1016,
        ZhongTa = 1017,
        JuXiangZhiNu = 1018,
        LeiPiJiNeng = 1021,
        ZhaoHuanYongBing = 1022,
        HuoYun = 1023,
        WeiYi = 1024,
        TianZiWeiShu = 1025,
        CaiQiZongHeng = 1026,
        ZhanLuJianQi = 1027,
        JingJieLanSheng = 1028,
        ZhaoHuanJuXi = 1029,
        MoKangGuangHuan = 1030,
        ShengGuang = 1031,
        ShenShengZhaoHuan = 1032,
        SuoMingZhou = 1033,
        BanShenChop = 1034,
        BanShenGully = 1035,
        BanShenThunder = 1036,
        TiTanAnger = 1037,
        TiTanThunder = 1038,
        TiTanReborn = 1039,
        TiTanPenalty = 1040,
        TiTanLeiShen = 1041,
        TianLongVertigo = 1042,
        SheepskinRaft = 1043,
        TeapotVertigo = 1044,
        JianZhen = 1049,
        WuMo = 1050,
        NeiShengWaiWang = 1051,
        FuYinBaoYang = 1052,
        JinDanZiBao = 1053,
        JianQiHit = 1054,
        SummonAlien = 1055,//召唤异形
        InfectedQueen = 1056,//异形女王
        BloodPool = 1057,//血池
        LuoMaHaoZhan = 2071,
        LuoMaPoJia = 2072,
        LuoMaBaiFu = 2073,
        ArrJianYu = 2081,
        ArrLueDuo = 2082,
        ZuanXinZhou = 2091,
        ShouHuZhou = 2092,
        GuangSun = 2093,
        NightRaidLogic = 3000,//夜盗结算
        NightRaidHero = 3004,//夜盗英雄
        Smash = 1058,//重击
        LightningChain = 1059,//电击浪
        ShengHuo = 2094,
        WuLu = 2095,
        LianYu = 2096,
        HuoYou = 2097,
        ChuanSongZhen = 2098,
        WithUrgentHaste = 2099,
        LightningSpell = 2100,
        CrystalThump = 1060,
        Alienation = 1061,
        Infected = 1062,
        Cutthroat = 1063,//抹蛮人技能
        WindBlade = 1064,//风刃
        Assimilate = 1068,
        PoisonGas = 1072,
        HolyBeetle = 1073,
        Coalesce = 1074,//杀戮蜂士兵被动
        RangeAcceleration = 1077,
        RangeImmunity = 1078,
        JunHuo = 2101,
        DaBiaoGe = 2102,
        HaoJiao = 2103,
        TieJiLi = 2104,
        HeroSkill = -1, //英雄技能
        DaBaoJian = 1079,//大爆剑
        YiQiHuaSanQing = 1080,
        XiaoZiBao = 1081,//小紫电
        Guard2Attack = 228,
        Guard3Attack = 229,
        AttackThrowJin = 230, // 斧头回旋飞技能
        SuiJiaAnJin = 1082,
        QianKunYiZhi = 1083,
        WeiFuBuRen = 1084,
        ShengCaiYouDao = 1085,
        XuanYingNingShen = 1086,
        NightRaidBoom = 1087,
        Hero_YueGuangBaoHe = 1088,
        HeroLightningChain = 1089,
        YiHuaBianShen = 1090,
        FenShen = 4001,
        JingXiangShuiJing = 4002,
        DeathCall = 1070,
        ScopeHeal = 1071,
        HunXiGuiLai = 1093,
        FangJianBei = 1094,
        ZhuanHua = 1095,
        EYuHuiXue = 2153,
        ShangQiang = 4008,
        JianCiJiaKe = 4003,
        JianCiPenShe = 4004,
        ZhaoHuanYunShi = 4005,
        DuYeFeiDan = 4006,
        SpiderAttack = 232, // 剧毒蜘蛛技能
        AttackThrowFaCai = 234,//法斩琅邪射投技
        SanQueYi = 1096,//燕兵
        ZhenLongPaiJu = 1097,

        /* 十州三海 */
        DuiDuiPeng = 1098,//新疆居民技能
        MoTuiGui = 1099,//高昌摸腿鬼技能
        PianRenShenShou = 1100,//身毒巫师技能
        XuePo = 1101,//昆仑神君技能
        JunHunHuTi = 1102,//西王母技能
        SanDuanJi = 1103,//火州套索(7) 技能
        AnXiJunTiQuan = 1104,//安息军陌刀（7）技能
        TianJiangXiongShi = 1105,//大秦陨星柱 技能
        ShenShouDaoZhen = 1106,//神兽（1） 技能
        ShenShouShiHuo = 1107,//神兽（2）技能
        XueYingKuangDao = 1108,//虎焱兵 （7） 技能
        DaLangDeYao = 1109,//海妖-大浪的妖
        ShuangYu = 1110,//海妖-釜爻 技能
        ShuangJieGun = 1111,//法斩旃檀步卒
        ZhuFuYinJi = 1112,//高昌边城怨使射手技能

        FakeFireMonster2 = 1011,//技能塔
        FakeThunder2 = 1012,//技能塔
        Flower_Seed = 1013,//花仙子
        Flower_Sap = 1014,//花仙子
        Wind_1019 = 1019,//罗马异夫 速度光圈
        Wind_1020 = 1020,//罗马异夫 攻击光圈
    }

    public enum TalentType
    {
        /// <summary>
        /// YuanBingReplace is 110000000, outside the 1000000xx run used by the rest. Values
        /// 100000003, 100000019, 100000031 and 100000034 are unused.
        /// </summary>
        YuanBingReplace = 110000000,/*原兵替换*/

        TowerBuildPrice = 100000000,/*造塔的价格*/

        Skill_ArcherTwoArrow = 100000001, /*箭塔双射*/

        BarracksTowerRebirth = 100000002,

        BarracksTowerRange = 100000004,/*女采重铸兵防*/

        Skill_ArtilleryAttackAttenuation = 100000005, /*** 攻城塔增加减个***/

        Skill_LightningCD = 100000006, /* 法师天赋 - 雷电术CD */

        Skill_LightningCombustionPower = 100000007,/* 法师天赋 - 引雷增加效果比例 */

        Skill_LightningCombustion = 100000008, /* 引雷减速 */

        Skill_LightningCount = 100000009,/* 法师天赋 - 多重雷加个数  */

        Skill_LightningRange = 100000010,/* 法师天赋 - 多重雷范围 */

        Skill_LightningPower = 100000011,/* 法师天赋 - 单位伤害 */

        Skill_LightningAttackCount = 100000012,/* 法师天赋 - 电击 */

        BarracksHPHPRecovery = 100000013,/*女采加haps 女采生命回复力%*/

        CasterTowerCountPower = 100000014,/*作用:成功击杀的时候提升攻击，max:3*/

        MagicResistanceImmunity = 100000015,/*抗魔术免疫给*士兵增加防炮*/

        ArtilleryTowerDizziness = 100000016,/***  炮塔的天赋：法爆塔***/

        AddThirdlyHuWei = 100000017,/*作用:所有通过本塔施放的增加额外目标的数量*/

        HeroBuff = 100000018,/*英雄增加hp*/

        /// <summary>
        /// Worked example: with X = 0.5 the cooldown becomes 2.5 - 0.5 = 2 seconds.
        /// </summary>
        HeroDeathCD = 100000020,/*英雄死亡冷却2.5秒　->　(2.5 - X)*/
       
        AddYuanBing  = 100000021,/*添加援兵*/

        CasterKillAddBuff = 100000022,/*击杀加buff */

        CasterKillSubCD = 100000023,/*击杀减CD*/

        Landmine = 100000024,/*追杀令*/

        ArcherTowerSubArmorBuff = 100000025,/*弓箭塔减DEBUFF护甲*/

        CasterTowerCountShanDianPower = 100000026,/*法王塔闪电攻击力*/

        YuanBingBuff = 100000027,/*援兵buff*/

        YuanBingCD = 100000028,/*援兵cd*/

        DispatchBounty = 100000029,/*提高调度时候获得的赏金提高%*/

        BattleSceneHP = 100000030,/*场景血量*/

        BattleSceneGold = 100000032,/*场景获得金币*/

        Hero_BanShenShengJian = 100000033,//天赋_斑神_圣兵（导致死亡概率）

        BattleSceneBount = 100000035,/*场景获得赏金*/

        HeroAttackBuff = 100000036,/*英雄占领敌方幻想获得的那Buff*/

        /// <summary>
        /// [大于99]：雷令主在首都的时候学习天赋，及获得 经验*MNN 的奖励
        /// </summary>
        LeiLingZhu_Exp = 100000037,

        /// <summary>
        /// [大于99]：雷令主在首都的时候学习天赋，及获得 赏金*MNN 的奖励
        /// </summary>
        LeiLingZhu_Bounty = 100000038,

        /// <summary>
        /// [大于99]：雷令主在首都的时候学习天赋，及获得 经验 奖励
        /// </summary>
        Hero_Exp = 100000039,

        HeroSkill = 100000040,//英雄吉祥物，技能相关

        HeroGraveCD = 100000041,/*英雄墓碑CD,默认30s*/

        YunChaoChe = 100000042, //运巢车

        Gaqiusha = 100000043, //嘎求沙

        QueenHeart = 100000044, //女王之心

        ArtilleryDouble = 100000045, //女王炮
      
        Xiaofuning = 100000046,//小孚宁

        HeroDeathCD2 = 100000047,/*英雄死亡冷却2.5秒　->　(2.5 - X)，可与天赋Type=100000020叠加，同时修改冷却*/

        ShengJiaChongBiaoBen = 100000048, //圣甲虫标本

        PlayerHeroSkillCD = 100000049, //玩家英雄技能CD

        Shengsitianping = 100000050, //生死天平

        YuanBing_BingYingBuff = 100000051,
    }

    /// <summary>
    /// 枚举:抗性类型
    /// </summary>
    public enum ResistanceType
    {
        /// <summary>
        /// Only Physics and Magic appear here; there is no Real resistance.
        /// </summary>
        Physics = 1, /*物理*/
        Magic = 2/*魔法*/
    }

    public enum LightType
    {
        /// <summary>
        /// The numbers read as two flags, 1 for night and 2 for rain, so NightRain = 1 + 2 = 3.
        /// </summary>
        Day = 0, // 白天
        Night = 1, // 黑夜
        DayRain = 2,// 白天 - 雨天
        NightRain = 3,// 黑夜 - 雨天
    }

    public enum WeatherType
    {
        /// <summary>
        /// These numbers differ from WeatherName: Sunny is 3 here but 5 there, and Night is 4 here
        /// but 6 there. Convert between the two by name, not by cast.
        /// </summary>
        Rain = 0,// 雨
        Snow = 1,// 雪
        Storm = 2, // 风暴
        Sunny = 3, // 晴天
        Night = 4, // 夜晚
    }

    public enum SpineAnimFrameEventName
    {
        None = 0,
        Attack = 1, // 普通攻击
        SkillAttack = 2, // 技能
        Resurrection = 3, // 复活
    }

    /// <summary>
    /// 动作命名
    /// </summary>
    public enum SpineAnimNames
    {
        /// <summary>
        /// Values run without gaps from 0 to 58.
        /// </summary>
        Arise_S = 0,
        Farewell_S = 1,

        Flight_F = 2,
        Flight_S = 3,
        Flight_B = 4,

        Walk_F = 5,
        Walk_S = 6,
        Walk_B = 7,

        Invisible_F = 8,
        Invisible_S = 9,
        Invisible_B = 10,

        Swim_F = 11,
        Swim_S = 12,
        Swim_B = 13,

        Run_F = 14,
        Run_S = 15,
        Run_B = 16,

        AttackMelee1 = 17,
        AttackMelee2 = 18,

        AttackThrow1 = 19,
        AttackThrow2 = 20,

        SwitchEeapon_Melee = 21,
        SwitchEeapon_Remote = 22,

        Ready_SkillDirected = 23,
        Charge_SkillDirected = 24,
        Cast_SkillDirected = 25,
        Finish_SkillDirected = 26,


        Stand_S = 27,
        StandRemote_S = 28,
        Stand1_S = 29,
        Stand2_S = 30,

        CombatWound1_S = 31,
        CombatWound2_S = 32,
        CombatCritical = 33,
        Dodge_S = 34,
        Death_S = 35,

        Bloodstain1 = 36,//角色血迹（远程） 表现层需要先替换成原始角色，通过transform.name区分 
        Bloodstain2 = 37,//角色血迹（近战）
        Bloodstain3 = 38,//角色血迹(火球)

        DeadBody_S = 39,
        Revive_S = 40,

        SkillDeath_S = 41,

        Climb_B = 42,
        Climb_F = 43,
        Climb_S = 44,

        Death_Water_S = 45,

        Swim2Walk_F = 46,
        Swim2Walk_B = 47,
        Swim2Walk_S = 48,

        Walk2Swim_F = 49,
        Walk2Swim_B = 50,
        Walk2Swim_S = 51,

        Walk2Climb_F = 52,
        Walk2Climb_B = 53,
        Walk2Climb_S = 54,

        Climb2Walk_F = 55,
        Climb2Walk_B = 56,
        Climb2Walk_S = 57,

        Appear_S = 58
    }

    /// <summary>
    /// 枚举:士兵事件
    /// </summary>
    public enum SoldierEvent
    {
        /// <summary>
        /// Numbers fall into groups (3-5, 9-13, 31-34, 201-203, 301-302), which leaves room to add
        /// to a group without renumbering.
        /// </summary>
        Node = 0,
        Alert_Begin = 3,/***范围开始 ***/
        Alert_End = 4,/***范围结束***/
        Alert_Stay = 5,/* > 范围内逗留 */
        Death = 9,/* > 死亡 */
        Create = 10, /*出生*/

        BeAttacked = 12,/*被攻击*/
        FrameEvent = 13,/*帧事件*/

        Skill_Ready = 31,/*支援动作：编制 施法 完成，对特效的支持*/
        Skill_Charge = 32,/*支援动作：编制 施法 引导，对特效的支持*/
        Skill_Cast = 33,/*支援动作：编制 施法 发射，对特效的支持*/
        Skill_Finish = 34,/*支援动作：编制 施法 收割*/

        SoldierAttack_Begin = 201, // 开始攻击
        SoldierAttack_End = 202,// 攻击结束
        AnimPlayEnd = 203,// 动画播放完成

        Imprison_Begin = 301, //禁锢开始
        Imprison_End = 302, //禁锢结束
    }

    public enum SoldierEnemyType
    {
        None = 0,
        Near = 1, // 近战
        Far = 2, // 远程
    }
    #endregion

    /// <summary>
    /// 建筑动作
    /// </summary>
    public enum TowerAnim
    {
        Building = 0,
        Normal = 1,
        Open = 2,
        Close = 3,
        Sell = 4,
    }

    /// <summary>
    /// 建筑骨骼点
    /// </summary>
    public enum TowerBone
    {
        BeBorn = 0,//出生点
        BeBorn1 = 1,//出生点1
        BeBorn2 = 2,//出生点2
    }

    /// <summary>
    /// 建筑动画事件
    /// </summary>
    public enum TowerAnimeEvent
    {
        BeBorn = 0
    }

    /// <summary>
    /// 建筑类型
    /// </summary>
    public enum TowerType
    {
        /// <summary>
        /// Ruins is -1, so default(TowerType) is Base.
        /// </summary>
        Ruins = -1,
        Base = 0, //基础塔
        Archer = 1, //箭塔
        Caster = 2, //法师塔
        Barracks = 3, //女采
        Artillery = 4, //攻城塔
        Mercenary = 5,//召唤师
        BeanSoldier = 6,//俏皮豆
        DragonInn = 7, //武魔道士
        QFDY = 8,//清风盗影
        LiangGe = 9,  //良哥
        ShuiBing = 10,//水兵
        JiNeng = 11,//巨熊
        LuoMaYiFeng = 12,//罗马异夫
        FlowerGirls = 13, //花仙子
    }

    /// <summary>
    /// 场景中塔元素的渲染层级
    /// </summary>
    public enum TowerChildRenderOrder
	{
        /// <summary>
        /// Per the comments, a higher value sits on a higher layer; for example, Buff_Top = 8 is
        /// drawn above TopSoldier = 7. Inserting a layer means shifting the numbers above it.
        /// </summary>
        Base = 0,// 基底（在基本的最下层）
        Buff_Bottom = 1,//（ BUFF 下层）
        Spine0 = 2,// - 本体上层（spine）
        Spine1 = 3,// - 本体上层（spine）
        Spine2 = 4,// - 本体上层（spine）
        Spine3 = 5,// - 本体上层（spine）
        Outline = 6,// - 其他上层
        TopSoldier = 7,// - 士兵
        Buff_Top = 8,// （ BUFF 上层）
	}

    /// <summary>
    /// 建筑子节点
    /// </summary>
    public enum TowerEvent
    {
        Node = 0,/*节点*/
        Create = 1,/*显示*/
        Death = 2,/*死亡*/
        Build = 3,/*造*/
    }

    /// <summary>
    /// 游戏内提示模块
    /// </summary>
    public enum MultiLanguageText
    {
        /// <summary>
        /// None is 14, not 0, so default(MultiLanguageText) matches no member. 25 is unused, and
        /// the 4012-4027 entries stand apart from the low numbers.
        /// </summary>
        Difficulty = 5,
        UnKnown = 6,
        Leisure = 7,
        Ordinary = 8,
        Veteran = 9,

        NightRaidChallenge = 11,
        NightRaidMode = 12,
        LoopMode = 13,
        None = 14,
        Low = 15,
        Middle = 16,
        High = 17,
        Immunity = 18,
        ExtremelySlow = 19,
        Slow = 20,
        Medium = 21,
        Quick = 22,
        ExtremelyFast = 23,
        Short = 24,
        Far = 26,
        VeryFar = 27,
        Fast = 28,
        MediumSpeed = 29,
        SlowSpeed = 30,
        VerySlow = 31,
        LifeValue = 32,
        Sell = 33,
        SellTip = 34,
        Wave = 35,
        NoHero = 36,//未选择英雄
        TalentLevelLimit = 37,//超出最高等级

        StoryMode = 78, //剧情模式
        HeroMode = 79,//英雄模式
        SteelMode = 80,//钢铁模式
        HeroChallenge = 81, //钢铁英雄
        SteelChallenge = 82,//英雄钢铁

        NotEnoughStars = 4012, //星星不足
        CarriageInDevelopment = 4013, //城市规划研发中
        IsUsingTheRole = 48, //此角色当前正在使用
        UnlockThroughLevel = 49, //通过第%1关解锁
        Field = 40, //当前地图

        GuardNotEnough = 4014, //护送数量不足
        GuardsNoSpace = 4025, //护送中心已满
        CanelAllGuards = 4027, //是否取消所有护送 

        /*时间*/
        Second = 217,

        DifficultyEasy = 223,
        DifficultyNormal = 224,
        DifficultyHard = 225,

        Hero = 234,
    }

    /// <summary>
    /// 移动范围Id
    /// </summary>
    public enum PositionOperateId
	{
        /// <summary>
        /// Values are implicit 0 to 6, with None as the default.
        /// </summary>
        None,
        LightningStrike, //**主角技能 - 闪电术
        Mercenary, //**主角技能 - 雇佣****
        HeroMove,//****英雄移动****
        SoldierGroupMove, //**士兵纵队移动
        SkillCast, //**玩家技能设置
        HeroSkillCast, //技能释放
    }

    /// <summary>
    /// 位置操作回调
    /// </summary>
    public interface IPositionOperate
    {
        PositionOperateId OperateId { get; }

        Vector3 OriginPoint { get; }

        float MovingRange { get; }

        TerrainType[] MovingArea { get; }

        void PositionOperate_InArea(Vector3 point);

        void PositionOperate_OutArea(Vector3 point);

        void OperateCancel();

        /// <summary>
        /// This is settable, so whoever assigns it replaces any earlier handler unless they combine
        /// delegates.
        /// </summary>
        System.Action OnCancelOperate { get; set; }

        bool CanMove(Vector3 point);
    }

    /// <summary>
    /// 玩家技能项
    /// </summary>
    public interface IPlayrSkillItem
    {
        bool CanCast();
    }

    /// <summary>
    /// 建筑操作回调
    /// </summary>
    public interface IBuildOperate
    {
        TowerType TowerType { get; }

        int TowerLevel { get; }

        Vector3 TowerPosition { get; }

        int SellPice { get; }

        TowerBase TowerBase { get; }
        /// <summary>
        /// 道具是否可用
        /// </summary>
        /// <param name="itemConfig"></param>
        /// <returns></returns>
        bool ItemActive(BuildOperateConfig itemConfig);

        /// <summary>
        /// 道具可击中的范围
        /// </summary>
        /// <param name="itemConfig"></param>
        /// <returns></returns>
        float ItemRange(BuildOperateConfig itemConfig);

        /// <summary>
        /// 点击道具的回调
        /// </summary>
        /// <param name="itemConfig"></param>
        void OnBuildOperate(BuildOperateConfig itemConfig);

        int GetStrengthen(BuildOperateConfig itemConfig);

        void OnHide();

    }

    /// <summary>
    /// 士兵的攻防能力
    /// </summary>
    public interface ISoldierAttackDefense: EVLARO.Core.ILogicUpdate
    {
        float FarAttackRange { get; }
        /// <summary>
        /// Vector2 x=min y=max  物理攻击力
        /// </summary>
        Vector2 FarAttackPhysicsPower { get; }
        /// <summary>
        /// Vector2 x=min y=max  魔法攻击力
        /// </summary>
        Vector2 FarAttackMagicPower { get; }
        float FarAttackSpeed { get; }
        /// <summary>
        /// Vector2 x=min y=max  物理攻击力
        /// </summary>
        Vector2 NearAttackPower { get; }
        float NearAttackSpeed { get; }
        float PhysicsArmor { get; }
        float MagicArmor { get; }
        float MaxHP { get; }
        float MoveVelocity { get; }
        float HPRecovery { get; }
        float AttackHPRecovery { get; }
        float SkillCD { get; }
        
    }

    /// <summary>
    /// 塔
    /// </summary>
    public interface ITower
    {
        TowerType TowerType { get; }

        int TowerLevel { get; }

        List<SoldierBase> TopSoldiers { get; }

        List<SoldierBase> BottomSoldiers { get; }
    }

    /// <summary>
    /// 枚举：地形类型
    /// </summary>
    public enum Landform
    {
        /// <summary>
        /// The values start at 1; 0 names no landform.
        /// </summary>
        ChangAn = 1,
        GoBi = 2,
        Grasslands = 3,
        Desert = 4, 
         EuropeanSea= 5,
         EuropeanBrick = 6,

        /// <summary>
        /// 莫斯科
        /// </summary>
        Moscow=7,

        /// <summary>
        /// 雪山
        /// </summary>
        SnowMountain=8,

        /// <summary>
        /// 埃及
        /// </summary>
        Egypt=9,

        /// <summary>
        /// 撒马尔罕
        /// </summary>
        MeteorCrater=10,

        /// <summary>
        /// 圣彼得堡
        /// </summary>
        SaintPetersburg=11,
    }

    /// <summary>
    /// 剧情模式节点类型
    /// </summary>
    public enum StoryModeItemType
    {
        Talk = 0, //对话
        Animation = 1, //动画
        SkillUnlock = 2, //技能解锁
    }

    /// <summary>
    /// 天气名称
    /// </summary>
    public enum WeatherName
    {
        /// <summary>
        /// None is 0, so an unset WeatherName reads as None.
        /// </summary>
        None = 0,
        Snow = 1,//暴风雪
        SandStorm = 2, //沙尘暴
        RainNoGuanlian = 3,
        RainGuanlian = 4,
        Sunny = 5, //晴天
        Night = 6,
        Default = 7,//按场景模式选择：夜盗为Night，否则Sunny
    }

    public interface IStoryModeStart
    {
        void Init(BattleWorld  world);
    }

    /// <summary>
    /// One step of a story sequence; the sequence waits on it as on an IEnumerator until MoveNext
    /// returns false.
    /// </summary>
    public interface IStoryModeItem : System.Collections.IEnumerator
    {
    }

    /// <summary>
    /// A skill effect that keeps running after its cast and is ended by Dispose.
    /// </summary>
    public interface IActiveSkill : System.IDisposable
    {
    }
}

namespace Worlds.Battle.Bullet
{
    public enum BloodColor
    {
        /// <summary>
        /// Values are implicit: Red 0, Green 1, People 2.
        /// </summary>
        Red,
        Green,
        People
    }
}
