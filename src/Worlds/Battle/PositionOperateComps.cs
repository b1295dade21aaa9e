/*
 * Holds the panel's range image and mask object for PositionOperateOutput to show and hide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Worlds.Battle
{
	public class PositionOperateComps : MonoBehaviour
	{
		public Image Range;
		public GameObject Mask;
	}
}
