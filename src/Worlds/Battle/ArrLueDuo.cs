/*
 * Grants bonus gold when this soldier's attack kills another. OnLevelChange loads the chance and
 * the amount from config. OnAttackOtherDeath rolls, pays, and spawns coin animations at the
 * victim's position, one per unit of the bounty converted to int.
 */
using System.Collections;
using EVLARO.Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace Worlds.Battle
{
    public class ArrLueDuo : SkillComp
    {
        PRDRandom PRDRandom = new PRDRandom();
        private float _probability;
        private float _bounty;

        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            // Never runs on its own; the skill acts only through the kill callback.
            Data.AutoRun = false;
        }

        public override void OnAttackOtherDeath(BulletAttackData attackData)
        {
            base.OnAttackOtherDeath(attackData);
            // A chance of 1 or more skips the roll and always pays.
            if (_probability < 1)
            {
                if (PRDRandom.MathRandom(_probability, ""))
                {
                    _world.Part<DataManager>().GoldAddition(_bounty);
				
                    CoroutineHelper.Start(goldAnim(NumberHelper.ToInt32(_bounty), attackData.GetTargetPos()));
                }
            }
            else
            {
                _world.Part<DataManager>().GoldAddition(_bounty);
			
                CoroutineHelper.Start(goldAnim(NumberHelper.ToInt32(_bounty),attackData.GetTargetPos()));
            }
        }

        public override void OnLevelChange()
        {
            base.OnLevelChange();
            _probability = SkillConfig.Probability;
            _bounty = SkillConfig.ProNum;
            if (Level < 2)
            {
                MonoSingleton<AudioManagerSource>.I.PlayAsync(string.Format("VO_Skill{0}_01",(int) ID));
            }
        }
        
        /// <summary>
        /// Coins spawn 0.1 s apart, and pos is shifted cumulatively, so each coin is offset from
        /// the previous one. For example, offsets (+5,+20) then (-3,+10) put the second coin at
        /// (+2,+30) from the victim.
        /// </summary>
        IEnumerator goldAnim(int count, Vector3 pos)
        {
            for (int i = 0; i < count; i++)
            {
                AsyncOperationHandle<GameObject> loader = Addressables.InstantiateAsync("Async/LoadSpine/Gold", _world.Terrain.transform);
                yield return loader;
                GameObject hero = loader.Result;
                float offsetx = UnityEngine.Random.Range(-10, 10);
                float offsety = UnityEngine.Random.Range(5, 35);
                pos.x += offsetx;
                pos.y += offsety;
                hero.transform.localPosition = pos;
                // Starts the coin animation once, not looping, with Setup mix blend.
                hero.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "Anim01", false).MixBlend = Spine.MixBlend.Setup;
                
                CoroutineHelper.Start(deleteAnim(hero));
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        /// <summary>
        /// Each coin instance is released one second after it spawns.
        /// </summary>
        IEnumerator deleteAnim(GameObject go)
        {
            yield return new WaitForSeconds(1);
            Addressables.ReleaseInstance(go);
        }
    }
}
