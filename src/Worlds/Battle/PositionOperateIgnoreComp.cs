/*
 * Marker component. A left click whose UI raycast hits any object carrying it is ignored by
 * position-operation input.
 */
using UnityEngine;

namespace Worlds.Battle
{
	public class PositionOperateIgnoreComp : MonoBehaviour
	{
	}
}
