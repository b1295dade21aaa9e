/*
 * Polls the keyboard on each logic update. For every configured skill whose key went down this
 * frame and that PlayerSkillPart reports castable, it broadcasts a skill select message.
 */
using EVLARO.Core;
using EVLARO.Play;

using UnityEngine;

namespace Worlds.Battle
{
	public class PlayerSkillPartInput : IPartInput
	{
		private BattleWorld _world;
		private PlayerSkillListConfig[] _playerSkills;

		private KeyCode _meteorite_Key;
		private KeyCode _mercenary_Key;
		private KeyCode _heroSkill_Key;

		public PlayerSkillPartInput(BattleWorld world)
		{
			_world = world;
			_playerSkills = GlobalConfig.PlayerSkillListConfigs;
		}

		public void Dispose()
		{
			_world = null;
		}

		public void OnEnable()
		{
			addListener();
		}

		public void OnDisable()
		{
			removeListener();
		}

		private void addListener()
		{
		}

		private void removeListener()
		{
		}

		public void LogicUpdate()
		{
			foreach (var item in _playerSkills)
			{
				// The select message runs PlayerSkillPart's toggle, so pressing the same key twice
				// cancels the selection.
				if (Input.GetKeyDown(item.Key) && _world.Part<PlayerSkillPart>().CanCast(item.SKillName))
					_world.Messenger.Broadcast(BattleWorldMsgID.PlayerSkill_Select, item.SKillName);
			}
		}
	}
}
