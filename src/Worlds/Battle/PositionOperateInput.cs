/*
 * Turns mouse and back-key input into the result of a position operation. A show-panel message
 * stores the operation and hooks a LateUpdate handler and a back-key listener, and a hide-panel
 * message unhooks them. While an operation is active, right click and the back key cancel it. A
 * left click is checked against UI, the operation's ellipse, its terrain tags and its CanMove
 * test, then either confirmed or reported as out of area. Every cancel path calls OperateCancel
 * and then broadcasts hide-panel.
 */
using EVLARO.Core;
using EVLARO.Play;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Worlds.Battle
{
	public class PositionOperateInput : IPartInput
	{
		private BattleWorld _world;
		private IPositionOperate _currentOperate;

		public PositionOperateInput(BattleWorld world)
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
			// Cancels any pending operation and unhooks the per-frame handlers before the
			// listeners are removed.
			_currentOperate?.OperateCancel();
			onHidePanel(null);
			removeListener();
		}

		private void addListener()
		{
			_world.Messenger.Add(BattleWorldMsgID.PositionOperate_ShowPanel, onShowPanel);
			_world.Messenger.Add(BattleWorldMsgID.PositionOperate_HidePanel, onHidePanel);
			_world.Messenger.Add(BattleWorldMsgID.ShowGameOverPanel, onGameOver);
		}

		private void removeListener()
		{
			_world.Messenger.Remove(BattleWorldMsgID.PositionOperate_ShowPanel, onShowPanel);
			_world.Messenger.Remove(BattleWorldMsgID.PositionOperate_HidePanel, onHidePanel);
			_world.Messenger.Remove(BattleWorldMsgID.ShowGameOverPanel, onGameOver);
		}

		private void onGameOver(object obj)
		{
			// Fires the operation's own cancel callback, which onShowPanel wired to broadcast
			// hide-panel.
			_currentOperate?.OnCancelOperate?.Invoke();
		}

		private void onHidePanel(object obj)
		{
			if (_currentOperate != null)
				_currentOperate.OnCancelOperate -= OnCancelOperate;
			_currentOperate = null;
			GlobalAppEventSystem.I.LateUpdateListener -= LateUpdate;
			_world.Messenger.Remove(BattleWorldMsgID.OnBackKey, onClickBackKey);
		}

		private void onShowPanel(object obj)
		{
			_currentOperate = obj as IPositionOperate;
			// Removing before adding stops a repeated show message from subscribing the handler
			// twice.
			GlobalAppEventSystem.I.LateUpdateListener -= LateUpdate;
			GlobalAppEventSystem.I.LateUpdateListener += LateUpdate;
			_currentOperate.OnCancelOperate -= OnCancelOperate;
			_currentOperate.OnCancelOperate += OnCancelOperate;
			_world.Messenger.Add(BattleWorldMsgID.OnBackKey, onClickBackKey, 10);
		}
		private void onClickBackKey(object obj)
		{
			_world.Messenger.Abort(BattleWorldMsgID.OnBackKey);
			_currentOperate.OperateCancel();
			OnCancelOperate();
		}

		private void OnCancelOperate()
		{
			_world.Messenger.Broadcast(BattleWorldMsgID.PositionOperate_HidePanel, null);
		}

		private void LateUpdate()
		{
			if (Input.GetMouseButtonDown(1))
			{
				_currentOperate.OperateCancel();
				OnCancelOperate();
				return;
			}

			if (Input.GetMouseButtonDown(0))
			{
				// An ignore marker on any hit ends the click with no effect, even when a
				// Selectable is also hit.
				var results = CanvasHelper.GetRaycastResults();
				bool isHitUI = false;
				foreach (var item in results)
				{
					if (item.gameObject.GetComponent<PositionOperateIgnoreComp>())
						return;
				}
				foreach (var item in results)
				{
					if (item.gameObject.GetComponent<Selectable>())
					{
						isHitUI = true;
						break;
					}
				}
				// A click on any Selectable UI element cancels the operation instead of targeting
				// the ground.
				if (isHitUI)
				{
					_currentOperate.OperateCancel();
					OnCancelOperate();
					return;
				}
				var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// A zero-direction raycast collects every 2D collider under the click point.
				var hits = Physics2D.RaycastAll(point, Vector2.zero);

				bool isInMovingArea = false; // 在可移动范围内
				bool isInMovingTag = false; // 在可移动区域内
				bool isCanMove = false; // 可移动
				if (hits != null)
				{
					var config = _world.Part<PositionOperate>().CurrentConfig;

					float diameter = _currentOperate.MovingRange * 2;
					// With range 0 the diameter is 4000. The ellipse height is the diameter
					// divided by EllipseCollider2D.W_H, which matches the range image drawn by the
					// output, and range 150 gives a 300 width.
					diameter = diameter == 0 ? 4000 : diameter;

					isInMovingArea = VectorHelper.PointInEllipse(point, _currentOperate.OriginPoint, diameter, diameter / EllipseCollider2D.W_H);

					if (isInMovingArea)
					{
						TerrainType[] tags = _currentOperate.MovingArea;

						// Tags covering everything pass without checking colliders. Otherwise some
						// hit collider must carry an ITerrainType whose type is among the tags.
						if (TerrainTypeHelper.Everything(tags))
							isInMovingTag = true;
						else
						{
							foreach (var item in hits)
							{
								var terrain = item.collider.GetComponent<ITerrainType>();
								if (terrain != null && CollectionHelper.IndexOf(tags, terrain.GetTerrainType()) != -1)
								{
									isInMovingTag = true;
									break;
								}
							}
						}

						if (isInMovingTag)
						{
							isCanMove = _currentOperate.CanMove(point);
						}
					}
				}

				// Z is flattened to 0 before the point is reported.
				point.z = 0;
				if (isInMovingArea && isInMovingTag && isCanMove)
				{
					// A valid click confirms the operation, hides the panel and announces the
					// point. Anything else reports out-of-area and leaves the panel open for
					// another click.
					_currentOperate.PositionOperate_InArea(point);
					_world.Messenger.Broadcast(BattleWorldMsgID.PositionOperate_HidePanel, null);
					_world.Messenger.Broadcast(BattleWorldMsgID.PositionOperate_InArea, point);
				}
				else
				{
					_currentOperate.PositionOperate_OutArea(point);
					_world.Messenger.Broadcast(BattleWorldMsgID.PositionOperate_OutArea, point);
				}
			}
		}

		public void LogicUpdate()
		{
		}
	}
}
