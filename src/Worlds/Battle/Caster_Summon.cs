/*
 * Fires a parabolic projectile to the tower's gather point and has the tower create soldiers where
 * it lands. _isCreating blocks new casts from LogicRun until onMoveEnd clears it. _bullteState
 * tracks progress (0 started, 1 launched, 2 landed) for the timeout warning. CanRun also needs the
 * tower behaviour to allow more soldiers.
 */
using EVLARO.Core;
using UnityEngine;

namespace Worlds.Battle
{
	public class Caster_Summon : DirectedSkillComp
	{
		public GameObject BulltePrefab;
		private bool _isCreating;
		private int _bullteState = 0;
		private float _creatingTime = 0;
		
		public override void ResetConfig(SoldierBase body, BattleWorld world, SkillNames skill_ID)
		{
			base.ResetConfig(body, world, skill_ID);
			Data.AttackType = SkillAttackType.Summon;
			Data.TriggerOnNoEnemy = true;
			if (Level < 2)
			{
				AudioManagerSource.I.PlayAsync($"VO_Skill{(int) ID}_01");
			}
		}

		public override void OnLevelChange()
		{
			base.OnLevelChange();
		}

		public override bool CanRun()
		{
			// Timeout: a run begun at WorldTime 10 and still unfinished after 15 clears the flag,
			// so a lost projectile cannot block the skill forever.
			if (_isCreating && _creatingTime + 5 < _world.WorldTime)
			{
				_isCreating = false;
				Debug.LogWarning($"[Caster_Summon]撒豆成兵 动画5秒未播放完 子弹状态:{_bullteState} {transform.FullPath()}");
			}
			return (_body.TowerBase.TowerBehaviour as CasterTower4Behaviour).CanCreateSoldier() && !_isCreating;
		}

		public override void LogicRun()
		{
			_isCreating = true;
			_creatingTime = _world.WorldTime;
			_bullteState = 0;
			PlayAnima(SoldierAnimState.DirectedSkill_Ready, Charge);
		}

		private void Charge(SoldierAnimState state)
		{
			PlayAnima(SoldierAnimState.DirectedSkill_Charge, Cast);
		}

		private void Cast(SoldierAnimState state)
		{
			_bullteState = 1;
			Vector3 end = _body.TowerBase.GroupAlear.transform.position;
			
			Vector3 start = _body.GetArrowStartPos();
			GameObject obj = GameObjectHelper.Copy(BulltePrefab, _world.Terrain.transform);
			ParabolaMoveComp move = obj.GetComponent<ParabolaMoveComp>();
			move.StartPoint = start;
			move.EndPoint = end;
			move.Config = SkillConfig;
			// Landing, not the end of the Cast animation, triggers CreateSoldiers and frees the
			// skill for another run.
			move.OnMoveEnd += onMoveEnd;
			move.enabled = true;
			
			obj.gameObject.SetActive(true);

			PlayAnima(SoldierAnimState.DirectedSkill_Cast, Finish);
		}

		private void onMoveEnd(Vector3 pos)
		{
			(_body.TowerBase.TowerBehaviour as CasterTower4Behaviour).CreateSoldiers(pos);
			_bullteState = 2;
			_isCreating = false;
		}

		private void Finish(SoldierAnimState state)
		{
			PlayAnima(SoldierAnimState.DirectedSkill_Finish);
		}
	}
}
