/*
 * The output half of the player skill part. It keeps the world reference until Dispose and does
 * nothing on enable, disable or update.
 */
using EVLARO.Play;

namespace Worlds.Battle
{
	public class PlayerSkillPartOutput : IPartOutput
	{
		private BattleWorld _world;

		public PlayerSkillPartOutput(BattleWorld world)
		{
			_world = world;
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
		}
	}
}
