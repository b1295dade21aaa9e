/*
 * Tower buff effect. On start it faces away from the caster and places a TowerBuffRing_Jingjie at
 * every tower base whose type accepts tower buffs. It destroys itself after the skill's KeepTime,
 * counted in world time.
 */
using System.Collections;
using UnityEngine;
using EVLARO.Core;
using UnityEngine.AddressableAssets;

namespace Worlds.Battle.Bullet
{
    public class JingJieLanSheng : BulletFX
    {
        public override void LogicStart()
        {
            base.LogicStart();
            // The X scale is -1 when the caster lies to the right of this effect, and 1 otherwise.
            transform.localScale = new Vector3(AttackData.Origin.LocalPos.x - transform.localPosition.x > 0 ? -1 : 1, 1, 1); // 设置炸点的方向

            CallPlay();
        }
        void CallPlay()
        {
            foreach (var i in _world.Terrain.TowerBases)
            {
                if (TowerTypeHelper.AcceptableTowerBuff(i.TowerType))
                {
                    new TowerBuffRing_Jingjie(i.transform.position, AttackData.SkillConfig, _world, i.TowerIndex);
                }
            }
            gameObject.SetActive(true);
            StartCoroutine(Destory(false));
        }
        /// <summary>
        /// Ignores its flag and skips the base destruction. It polls world time each frame, so
        /// removal follows the world clock rather than real seconds.
        /// </summary>
        public override IEnumerator Destory(bool b)
        {
            float delay = AttackData.SkillConfig.KeepTime;
            float startTime = _world.WorldTime;
            while (_world.WorldTime - startTime < delay)
            {

                yield return null;
            }

            Destroy(this.gameObject);
        }
    }
}
