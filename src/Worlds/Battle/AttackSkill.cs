/*
 * Plain parameter holders for attack, heal and creation skills. They hold values only and have no
 * behaviour.
 */
using EVLARO;
using UnityEngine;

namespace Worlds.Battle
{
    // 攻击型参数
    public class AttackSkill
    {
        // 攻击目标数
        public int TargetCount;
        // 爆炸伤害半径
        public float RangeRadius;
        // 发射弹道的类型
        public SkillOrbit Orbit;

        //攻击位置
        public Vector3 TargetPosition = Vector3.zero;

        // 攻击成功添加的技能
        public int[] AddSkill_IDs;
        public string[] AddSkill_Datas;
    }

    public class BuffSkill
    {
        // 治疗量
        public float HP;  
    }

    public class CreateSkill
    {
        // 创建的兵种
        public string SoldierBuilder;
    }
}
