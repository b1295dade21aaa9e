/*
 * Holds a serialized list of positions for a barracks object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Worlds.Battle {
	public class BarracksDefaultPos : MonoBehaviour {
		public List<Vector3> Positions;
	}
}
