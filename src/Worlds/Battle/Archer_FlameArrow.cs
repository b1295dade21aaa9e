/*
 * Fires a flame arrow after the ready and charge animations: Cast builds parabolic attack data,
 * launches the bullet and plays the cast state, then Finish plays the finish state.
 */
using EVLARO.Core;

namespace Worlds.Battle
{
    public class Archer_FlameArrow : DirectedSkillComp
    {
        public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
        {
            base.ResetConfig(body, world, skill_ID);
            Data.AttackType = SkillAttackType.FarSkill;
        }

        public override void LogicRun()
        {
            // Runs the base logic first, then the ready animation. Attack data is also prepared
            // here, though Cast rebuilds it.
            base.LogicRun();
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Ready, Charge));
            SetAttackData(BallisticType.Parabola);
        }

        public void Charge(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Charge, Cast));
        }

        public void Cast(SoldierAnimState state)
        {
            // Rebuilt at release time so the current target is used. With no data the skill stops
            // and no bullet is fired.
            SetAttackData(BallisticType.Parabola);
            if (_attackData == null)
            {
                StopSkill();
                return;
            }
            _attackData.CreateBullet(null, false, null, ReFindEnemy: true);
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Cast, Finish));
            MonoSingleton<AudioManagerSource>.I.PlayAsync(string.Format("SFX_Skill{0}_01",(int)ID));
            
        }

        public void Finish(SoldierAnimState state)
        {
            StartCoroutine(Next(SoldierAnimState.DirectedSkill_Finish));
        }
        
        /// <summary>
        /// Applies the hit and the skill's buff, releases the bullet object through a coroutine and
        /// raises Finish.
        /// </summary>
        protected void OnMoveEnd(BulletAttackData attackData, UnityEngine.GameObject bullte)
        {
            _attackData.GeneralAttack();
            AddBuffFromSoldier();
            CoroutineHelper.Start(DestroyBullte(bullte));
            TriggerSoldierLifeCycle(SoldierLifeCycle.Finish);
        }
    }
}
