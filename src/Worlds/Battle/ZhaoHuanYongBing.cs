/*
 * Runs a player-cast mercenary summon. Its cooldown is the configured value plus a talent bonus,
 * and LastRunAt starts far in the past so the first use is ready at once. Each time the soldier
 * builder starts, the cooldown start is pushed back by the builder's countdown times a global
 * weight, which shortens the remaining wait. A cast loads a mercenary tower prefab at the clicked
 * point and configures it as a level-1 Mercenary tower. The tower's LogicUpdate is then driven on
 * each unpaused frame until the call config's alive time runs out, after which the tower is
 * destroyed.
 */
using System;
using System.Collections;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle
{
    /// <summary>
    /// 佣兵 - 召唤佣兵技能
    /// </summary>
    public class ZhaoHuanYongBing : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.Summon;
            Data.Cd += world.BattleTalentConfig.YuanBingCD;

            LastRunAt = -10000;
            // This subscription is paired with the Remove in OnDestroy, which Unity calls when the
            // component is destroyed.
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start, 10);
        }

        private void OnDestroy()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onSoldierBuilder_Start);
        }

        private void onSoldierBuilder_Start(object obj)
        {
            // For example, a Downcount of 10 with a weight of 0.5 moves LastRunAt 5 seconds
            // earlier, so the skill is ready 5 seconds sooner.
            LastRunAt -= _world.Part<SoldierBuilderManager>().Downcount * BattleWorld.GlobalConfig[BattleGlobalConfigKeys.PlayerSkill_Mercenary_CD_Weight].Single;
        }

        /// <summary>
        /// 点击释放技能
        /// </summary>
        /// <param name="point"></param>
        public override void PlayerSkillCast(Vector3 point)
        {
            base.PlayerSkillCast(point);
            onCallMercenary(point);
            MonoSingleton<AudioManagerSource>.I.PlayAsync("VO_SkillS01_01");
        }

        /// <summary>
        /// This method returns before the prefab is loaded; the tower is placed and configured on a
        /// later frame, once the Addressables task completes.
        /// </summary>
        private async void onCallMercenary(Vector3 point)
        {
            var op = Addressables.InstantiateAsync("Worlds/Battle/PlayerSkillPart/mercenaryTower", _world.Terrain.transform);
            var loadGameObject = await op.Task;

            loadGameObject.transform.position = point;
            TowerBase towerBase = loadGameObject.GetComponent<TowerBase>();

            TowerType towerType = TowerType.Mercenary;

            int level = 1;
            TowerConfig towerConfig = _world.Part<TowerManage>()[towerType, level];
            towerBase.ResetConfig(towerConfig);
            CoroutineHelper.Start(mercenary(towerBase));
        }

        IEnumerator mercenary(TowerBase towerBase)
        {
            // The alive time always comes from level 1 of this skill's config, whatever the
            // skill's current level.
            var callConfig = GlobalConfig.GetSkillConfig(SkillNames.ZhaoHuanYongBing, 1).GetCallConfig(0);

            float time = callConfig.CallAlive;
            float startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < time)
            {
                // While the game is paused, the tower gets no updates, but the loop still polls
                // once per frame.
                if (!_world.GamePause)
                {
                    towerBase.LogicUpdate();
                }

                yield return null;
            }

            towerBase.TowerDestroy();
            UnityEngine.Object.Destroy(towerBase.gameObject);
        }
    }
}
