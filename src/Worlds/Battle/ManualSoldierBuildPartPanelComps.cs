/*
 * Holds the manual spawn panel's scene references, set in the Inspector, which both halves read.
 */
using EVLARO.Core;
using UnityEngine;
using Worlds.Battle.ManualSoldierBuild;

namespace Worlds.Battle
{
	public class ManualSoldierBuildPartPanelComps: MonoBehaviour
	{
		public GameObject PathPanel;
		/// <summary>
		/// 可挂载脚本：PathItem.cs
		/// </summary>
		public Transform PathList;
		public GameObject SoldierPanel;
		/// <summary>
		/// 可挂载脚本：SoldierListItem.cs
		/// </summary>
		public Transform SoldierList;
		public UnityEngine.UI.Button BackBtn;
		public UnityEngine.UI.Button LoopBuild;
		public UnityEngine.UI.Text LoopBuildText;
		public UnityEngine.UI.InputField LoopDelayInput;
		/// <summary>
		/// Group around the loop controls; it starts non-interactable and becomes interactable once
		/// a soldier is picked.
		/// </summary>
		public UnityEngine.CanvasGroup LoopGroup;
	}
}
