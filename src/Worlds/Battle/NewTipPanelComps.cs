/*
 * Scene references for the new-tip panel: the list that tip entries are placed under, plus two
 * serializable groups. One group holds the soldier detail box and the template entry cloned for
 * each unlock; the other holds a single flag object.
 */
using EVLARO.Core;
using EVLARO.Play;
using System;
using UnityEngine;

namespace Worlds.Battle
{
	public class NewTipPanelComps: MonoBehaviour
	{
		public Transform List;
		public NewTipSoldierComps SoldierComps;
		public NewTipOtherComps OtherComps;
	}
	[Serializable]
	public class NewTipSoldierComps
	{
		public GameObject Flag;
		public GameObject Box;
		public UnityEngine.UI.Button Close;
		public UnityEngine.UI.Image Icon;
		public UnityEngine.UI.Text Name;
		public UnityEngine.UI.Text Summary;
		public UnityEngine.UI.Text Info;
	}
	[Serializable]
	public class NewTipOtherComps
	{
		public GameObject Flag;
	}


}
