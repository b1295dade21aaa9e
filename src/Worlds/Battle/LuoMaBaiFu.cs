/*
 * On a level change, turns the first bottom soldier of a barracks tower into the soldier type
 * named by the skill's first call config, reconfigures it and announces the change. It then copies
 * onto the changed soldier any skills the second bottom soldier carries beyond its own config's
 * Skill_IDs. The first time the change happens, it also attaches an effect prefab.
 */
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle.Bullet;
using Worlds.Battle.Soldier;

namespace Worlds.Battle
{
    //萝马-白腐 感染自己
    public class LuoMaBaiFu : SkillComp
    {
        private float _probability;
        private bool _isChanged;

        public override void ResetConfig(SoldierBase body, BattleWorld world,
            SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // AutoRun is off; the effect comes only from OnLevelChange.
            Data.AutoRun = false;
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            var index = _body.TowerBase.BottomSoldiers.FindIndex(s => s == _body);
            var config = SkillConfig.GetCallConfig(0);
            // Applies only to the soldier at index 0, and only while it is not yet the call type,
            // so later level changes do not reconfigure it again.
            if (index == 0 && _body.Config.SoldierType != config.Call)
            {
                ((_body.TowerBase.TowerBehaviour as BarracksTowerBehaviour)!).BottomSoldierTypes[index] = config.Call;
                var newConfig = GlobalConfig.SoldierConfigs[config.Call];
                _body.ResetConfig(newConfig, true);
                _world.Messenger.Broadcast(BattleWorldMsgID.Soldier_Change, _body);
                //预防没有2塔死刷技能
                SoldierBase soldierBase = _body.TowerBase.BottomSoldiers[1];
                // Without a second bottom soldier, the rest of the method is skipped, including
                // the voice line.
                if (soldierBase == null)
                {
                    return;
                }

                var skillComps = soldierBase.skillManager.Skills;
                var skillNamesArr = soldierBase.Config.Skill_IDs;
                foreach (var skill in skillComps)
                {
                    // Skips skills that belong to the second soldier's own config, and this skill
                    // itself; every other skill is added at its current level.
                    if (CollectionHelper.IndexOf(skillNamesArr, sn => sn == skill.ID) == -1
                        && skill.ID != SkillNames.LuoMaBaiFu)
                    {
                        _body.skillManager.Add(skill.ID, skill.Level);
                    }
                }

                // _isChanged stops the effect from being created twice; WaitForCompletion loads it
                // synchronously.
                if (!_isChanged)
                {
                    _isChanged = true;
                    Addressables.InstantiateAsync("Battle/FX/Buff/BaiFuZhang.prefab", _body.transform)
                        .WaitForCompletion().GetComponent<BulletDayNight>().Init();
                }
            }

            if (Level < 2)
            {
                AudioManagerSource.I.PlayAsync($"VO_Skill{(int) ID}_01");
            }
        }
    }
}
