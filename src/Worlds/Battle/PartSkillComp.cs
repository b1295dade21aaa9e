/*
 * Builds a child soldier named by a config key, attaches it to this body's tower and destroys it
 * along with this component. The first call creates the object and broadcasts Soldier_Create.
 * Later calls reconfigure the same object and broadcast Soldier_Change.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Worlds.Battle
{
    public class PartSkillComp : DirectedSkillComp
    {
        public SoldierBase Part;
        public void CreateTowerPart(string partName, bool inSpineRoot = false, TowerChildRenderOrder childRenderOrder = TowerChildRenderOrder.Spine3)
        {
            Data.AutoRun = false;
            var config = GlobalConfig.SoldierConfigs[partName];
            BattleWorldMsgID msgID;
            if (Part == null)
            {
                // The parent is the Spine root or the tower base, depending on inSpineRoot.
                Part = SoldierBase.Create(inSpineRoot ? _body.SpineRoot : _body.TowerBase.transform);
                msgID = BattleWorldMsgID.Soldier_Create;
            }
            else
            {
                msgID = BattleWorldMsgID.Soldier_Change;
            }

            var renderHeight = Part.GetComponent<BattleRenderHeight>();
            if (renderHeight)
            {
                Destroy(renderHeight);
            }
            // Reset to the local origin with no rotation, and linked back to this skill as its
            // builder.
            Part.LocalPos = Vector3.zero;
            Part.Rotate = 0;
            Part.TowerBase = _body.TowerBase;
            Part.IsTowerPart = true;
            Part.TowerPartBuildSkill = this;
            Part.IsOnTower = true;
            Part.ResetConfig(config);
            Part.SpineController.Graphic.raycastTarget = false;
            // HP is set after ResetConfig, so the part ends with 0 HP whatever the config holds.
            Part.HP = 0;
            // Broadcast after configuration so listeners see the finished part.
            _world.Messenger.Broadcast(msgID, Part);
            Part.gameObject.AddComponent<TowerChildRenderOrderComp>().Order = childRenderOrder;
            // The tower re-sorts its children after the order component is added.
            Part.TowerBase.SortChild();
        }

        public void OnDestroy()
        {
            // Unity's destroy callback routes to the virtual hook, so subclasses can extend
            // cleanup.
            OnTowerDestory();
        }
        public virtual void OnTowerDestory()
        {
            if (Part != null)
            {
                Destroy(Part.gameObject);
            }
        }
    }
}
