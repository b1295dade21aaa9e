/*
 * Passive bonus on the owner's common attacks. With SkillConfig.Probability, a hit on a LifeLevel
 * 0 target has its damage set to Damage1, grants Damage2 gold and shows that many coin animations
 * near the target.
 */
using System;
using System.Collections;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Worlds.Battle
{
    /// <summary>
    /// 大浪的药
    /// </summary>
    public class DaLangDeYao : DirectedSkillComp
    {
        public override void BeforeAttackOther(BulletAttackData attackData)
        {
            if (attackData.SkillComp == null)
            {
                return;
            }
            // Only far or near common attacks qualify; other attack types return before the base
            // call.
            if (attackData.SkillComp.Data.AttackType != SkillAttackType.FarCommonAttack && attackData.SkillComp.Data.AttackType != SkillAttackType.NearCommonAttack)
            {
                return;
            }
            if (attackData.Target == null)
            {
                return;
            }
            float baseNumber = SkillConfig.Probability;
            // A float Random.Range is compared against Probability, so a value of 0.2 gives about
            // a one-in-five chance.
            if (UnityEngine.Random.Range(0, 1.0f) < baseNumber && attackData.Target.Config.LifeLevel == 0)
            {
                attackData.Hurt = SkillConfig.Damage1;
                _world.Part<DataManager>().GoldAddition(SkillConfig.Damage2);
                // Damage2 is both the gold added and, after ToInt32, the number of coins shown.
                CoroutineHelper.Start(goldAnim(SkillConfig.Damage2.ToInt32(), attackData.GetTargetPos()));
            }
            base.BeforeAttackOther(attackData);
        }

        IEnumerator goldAnim(int count, Vector3 pos)
        {
            for (int i = 0; i < count; i++)
            {
                AsyncOperationHandle<GameObject> loader =
                    UnityEngine.AddressableAssets.Addressables.InstantiateAsync("Async/LoadSpine/Gold", _world.Terrain.transform, false);
                yield return loader;
                GameObject go = loader.Result;
                int offX = UnityEngine.Random.Range(-10, 10);
                int offY = UnityEngine.Random.Range(5, 35);
                // pos is modified on each iteration, so the offsets add up. For example, three
                // coins with y offsets 10, 20 and 30 end up 10, 30 and 60 above the start.
                pos.x += offX;
                pos.y += offY;
                go.transform.localPosition = pos;
                go.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "Anim01", false).MixBlend = Spine.MixBlend.Setup;
                CoroutineHelper.Start(deleteAnim(go));
                // Coins are loaded one after another, 0.1 s apart, and each one is released
                // through Addressables one second after it spawns.
                yield return new WaitForSeconds(0.1f);
            }
        }

        IEnumerator deleteAnim(GameObject go)
        {
            yield return new WaitForSeconds(1);
            UnityEngine.AddressableAssets.Addressables.ReleaseInstance(go);
        }
    }
}
