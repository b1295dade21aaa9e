/*
 * On each level change, a tower-mounted soldier receives every buff listed for the skill from its
 * tower. Soldiers without a tower, and empty buff lists, return early.
 */
using EVLARO.Core;
using UnityEngine.Serialization;

namespace Worlds.Battle
{
    public class Archer_PrecisionShooting : SkillComp
    {
        public override void OnLevelChange()
        {
            base.OnLevelChange();
            if (_body.TowerBase == null)
            {
                return;
            }
            if (SkillConfig.BuffId.Count == 0)
            {
                return;
            }

            foreach (var i in SkillConfig.BuffId)
            {
                _body.buffManager.AddFromTower(_body.TowerBase, ID, i);
            }
            // The voice clip plays only while Level is below 2.
            if (Level < 2)
            {
                MonoSingleton<AudioManagerSource>.I.PlayAsync(string.Format("VO_Skill{0}_01",(int) ID));
            }
        }
    }
}
