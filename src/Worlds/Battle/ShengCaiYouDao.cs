/*
 * Gold reward used by other skills. GetDeathGold pays _bounty on every call; GetProBabilityGold
 * pays _bounty2 only when a PRD roll with _probability succeeds. All three values are cached from
 * SkillConfig in OnLevelChange, so they stay zero until the first level change. Each payout adds
 * the gold at once, then spawns one coin animation per whole unit through Addressables near the
 * victim.
 */
using System.Collections;
using EVLARO.Core;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Worlds.Battle
{
    /// <summary>
    /// 【生财有道】
    /// 击杀敌人时获得额外金币，曳斩击杀敌人时有几率获得更多金币（几率随技能等级增加）
    /// </summary>
    public class ShengCaiYouDao : SkillComp
    {
        private PRDRandom PRDRandom = new PRDRandom();
        private float _probability;
        private float _bounty;
        private float _bounty2;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.None;
            Data.AutoRun = false;
        }

        public void GetDeathGold(SoldierBase tag)
        {
            // Defaults to 50 units above the attack point; if a "buff1" bone exists, the bone's
            // local X and Y replace it.
            Vector3 pos = tag.AttackPos + new Vector3(0, 50, 0);
            Bone bone = tag.SpineController.Graphic.Skeleton.FindBone("buff1");
            if (bone != null)
            {
                pos = new Vector3(bone.X, bone.Y, 0);
            }
            _world.Part<DataManager>().GoldAddition(_bounty);
            CoroutineHelper.Start(goldAnim(_bounty.ToInt32(), pos));
        }
        public void GetProBabilityGold(SoldierBase tag)
        {
            if (PRDRandom.MathRandom(_probability,""))
            {
                Vector3 pos = tag.AttackPos + new Vector3(0, 50, 0);
                Bone bone = tag.SpineController.Graphic.Skeleton.FindBone("buff1");
                if (bone != null)
                {
                    pos = new Vector3(bone.X, bone.Y, 0);
                }
                _world.Part<DataManager>().GoldAddition(_bounty2);
                
                CoroutineHelper.Start(goldAnim(_bounty2.ToInt32(), pos));
            }
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            _probability = SkillConfig.Probability;
            // Damage1 and Damage2 are reused here as the two gold amounts.
            _bounty = SkillConfig.Damage1;
            _bounty2 = SkillConfig.Damage2;
        }

        private IEnumerator goldAnim(int count, Vector3 pos)
        {
            // A count of 0 spawns no coins, but the gold has already been added.
            for (int i = 0; i < count; i++)
            {
                AsyncOperationHandle<GameObject> loader = Addressables.InstantiateAsync("Async/LoadSpine/Gold", _world.Terrain.transform);
                // Waits for the instance to finish loading before positioning it.
                yield return loader;
                GameObject anim = loader.Result;
                // These are integer overloads, so x ranges from -10 to 9 and y from 5 to 34. pos
                // accumulates, so successive coins drift upward; for example, three coins climb at
                // least 15.
                float x = Random.Range(-10, 10);
                float y = Random.Range(5, 35);
                pos.x += x;
                pos.y += y;
                anim.transform.localPosition = pos;
                anim.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "Anim01", false).MixBlend = MixBlend.Setup;
                // Each coin is released one second after it appears, independently of the spawning
                // loop, which adds a coin every 0.1 s.
                CoroutineHelper.Start(deleteAnim(anim));
                yield return new WaitForSeconds(0.1f);
            }
        }

        private IEnumerator deleteAnim(GameObject go)
        {
            yield return new WaitForSeconds(1f);
            Addressables.ReleaseInstance(go);
        }
    }
}
