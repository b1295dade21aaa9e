/*
 * Drives the send-troops panel of the battle screen. It shows a tooltip that lists the soldiers of
 * a send-troops entry and its path arrow, and it flashes a bounty amount when building starts.
 * Each turn it rebinds and spreads the entries. Three Messenger handlers are live only between
 * OnEnable and OnDisable, while the owner calls LogicUpdate and NewTurn directly. Shared state is
 * the cached panel references, the previous CanDispatch value for edge detection, and stppc, which
 * NewTurn rebuilds to group entries by path index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Policy;
using System.Text;
using EVLARO;
using EVLARO.Core;
using EVLARO.Play;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using PelneVik;
using static EVLARO.Core.MultiLanguage;

namespace Worlds.Battle
{
    public class SoldierBuilderManagerOutput : IPartOutput
    {
        public const float SENDTROOPS_SPEED = 150;
        public const float SENDTROOPS_OFFSETTIME = 1;

        private BattleWorld _world;
        private SoldierBuilderManagerPanelComps _comps;
        private bool _oldCanDispatch = false;
        private Dictionary<int, List<SendTroopsPartPanelComp>> stppc = new Dictionary<int, List<SendTroopsPartPanelComp>>();

        /// <summary>
        /// GameObject.Find only returns active objects, so an active object named
        /// SoldierBuilderManagerPanel must exist before construction; the panel then starts with
        /// every tip and the bounty popup hidden.
        /// </summary>
        public SoldierBuilderManagerOutput(BattleWorld world)
        {
            _world = world;
            _comps = GameObject.Find("SoldierBuilderManagerPanel").GetComponent<SoldierBuilderManagerPanelComps>();
            onHideTip(null);
            _comps.List.Foreach(0, null);
            _comps.Bounty.gameObject.SetActive(false);
        }

        public void Dispose()
        {
            // After this, _comps is null, so OnDisable or any handler would throw; Dispose has to
            // come after OnDisable.
            Addressables.ReleaseInstance(_comps.gameObject);
            _comps = null;
            _world = null;
        }

        public void OnEnable()
        {
            addListener();
            _comps.gameObject.SetActive(true);
        }

        public void OnDisable()
        {
            stppc.Clear();
            _comps.gameObject.SetActive(false);
            var world = WorldBase.Current as BattleWorld;
            if(world.Terrain.soldierRoadManager != null)
            {
                // 关闭之前可能会显示的箭头，要放在removeListener前面
                world.Terrain.soldierRoadManager.CloseArrow();    
            }
            removeListener();
        }

        private void addListener()
        {
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_ShowTip, onShowTip);
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_HideTip, onHideTip);
            _world.Messenger.Add(BattleWorldMsgID.SoldierBuilder_Start, onBuildStart, -1);
        }

        private void removeListener()
        {
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_ShowTip, onShowTip);
            _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_HideTip, onHideTip);
           _world.Messenger.Remove(BattleWorldMsgID.SoldierBuilder_Start, onBuildStart);
        }

        // 监听士兵枢纽建造成功的消息
        private void onBuildStart(object obj)
        {
            // A negative bounty such as -3 is clamped to 0, and only a positive amount starts the
            // popup.
            int bounty = (int)_world.Part<SoldierBuilderManager>().StartBuildBounty; 
            bounty = bounty >= 0 ? bounty : 0;
            // The payload must be a boxed Vector3, used as the popup position; any other type
            // throws on this unboxing cast.
            Vector3 tmpPos = (Vector3)obj;
            if (bounty > 0)
            {
                CoroutineHelper.Start(showBounty(bounty, tmpPos));
            }
            stppc.Clear();

        }

        /// <summary>
        /// Runs from the constructor, on the hide message and when dispatch turns off; it hides all
        /// four boxes whichever is open and closes the path arrow if the terrain has a road
        /// manager.
        /// </summary>
        private void onHideTip(object obj)
        {
            _comps.Tip1.gameObject.SetActive(false);
            _comps.Tip2.gameObject.SetActive(false);
            _comps.Tip3.gameObject.SetActive(false);
            _comps.Tip4.gameObject.SetActive(false);  
            var world = WorldBase.Current as BattleWorld;
            if(world.Terrain.soldierRoadManager != null)
            {
                world.Terrain.soldierRoadManager.CloseArrow();
            }
        }

        /// <summary>
        /// Fills one tip box with a "name×count" line per soldier type, places it at the entry and
        /// shows the entry's path arrow; the box is chosen by the quadrant of the entry's position
        /// around the origin.
        /// </summary>
        private void onShowTip(object obj)
        {
            SendTroopsPartPanelComp comp = obj as SendTroopsPartPanelComp;
            StringBuilder sb = new StringBuilder();
            // An entry without data shows nothing and leaves an already open tip as it is.
            if (comp.Data == null) return;
            foreach (var soldier in comp.Data.Soldiers)
            {
                sb.AppendLine(string.Format("{0}×{1}", GlobalConfig.SoldierConfigs[soldier.Key].Name.ToCL(), soldier.Value));
            }
            Text word = null;
            Transform transform = null;
            Vector3 vector = comp.transform.position;
            // x>=0,y>0 picks Tip3; x>0,y<=0 Tip4; x<=0,y<0 Tip1; the rest, including (0,0) and
            // (-5,10), picks Tip2, while (0,-3) fails the first two tests and picks Tip1.
            if(vector.x >=0 && vector.y > 0)
            {
                transform = _comps.Tip3;
                word = _comps.TipText3;
            }
            else if(vector.x > 0 && vector.y <= 0)
            {
                transform = _comps.Tip4;
                word = _comps.TipText4;
            }
            else if(vector.x <= 0 && vector.y < 0)
            {
                transform = _comps.Tip1;
                word = _comps.TipText1;
            }
            else
            {
                transform = _comps.Tip2;
                word = _comps.TipText2;
            }
            // TrimEnd removes the newline left by the last AppendLine.
            word.text = sb.ToString().TrimEnd();
            transform.position = comp.transform.position;
            transform.gameObject.SetActive(true);
            // The text is rebuilt before the Image on the tip's first child, so the box fits the
            // new text in this same frame; the first child must carry an Image.
            LayoutRebuilder.ForceRebuildLayoutImmediate(word.rectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().rectTransform);
            var world = WorldBase.Current as BattleWorld;
            if(world.Terrain.soldierRoadManager != null)
            {
                world.Terrain.soldierRoadManager.ShowArrow(comp.Data.PathID);
            }

        }

        /// <summary>
        /// Acts only on the frame where CanDispatch goes from true to false, hiding the tip and
        /// animating every entry out; since _oldCanDispatch starts false, a false first frame does
        /// nothing.
        /// </summary>
        public void LogicUpdate()
        {
            var canDispatch = _world.Part<SoldierBuilderManager>().CanDispatch;
            if (canDispatch != _oldCanDispatch && !canDispatch)
            {
                onHideTip(null);
                for (int i = 0; i < _comps.List.childCount; i++)
                {
                    _comps.List.GetChild(i).GetComponent<SendTroopsPartPanelComp>().HideAnimation();
                }
            }
            _oldCanDispatch = canDispatch;
        }

        /// <summary>
        /// Binds this turn's SendTroopsDatas to the entries, then, when a road manager exists,
        /// groups the active entries by PathTip.TanMaIndex so entries sharing an index can be
        /// spread apart.
        /// </summary>
        public void NewTurn()
        {
            stppc.Clear();
            _comps.List.Foreach(_world.Part<SoldierBuilderManager>().SendTroopsDatas, (SendTroopsPartPanelComp comp, SendTroopsData data) =>
            {
                comp.Init(data);
            });
            // 先设置所有节点的位置
            if((WorldBase.Current as BattleWorld).Terrain.soldierRoadManager != null)
            {
                for(int i = 0; i < _comps.List.childCount; i++)
                {
                    if(_comps.List.GetChild(i).gameObject.activeSelf)
                    {
                        int index = _comps.List.GetChild(i).GetComponent<SendTroopsPartPanelComp>().PathTip.TanMaIndex;
                        if(!stppc.ContainsKey(index))
                        {
                            List<SendTroopsPartPanelComp> tmp = new List<SendTroopsPartPanelComp>();
                            tmp.Add(_comps.List.GetChild(i).GetComponent<SendTroopsPartPanelComp>());
                            stppc.Add(index, tmp);
                        }
                        else
                        {
                            stppc[index].Add(_comps.List.GetChild(i).GetComponent<SendTroopsPartPanelComp>());
                        }
                    }
                }

                // Pairs move 40 each way and triples 70, with the middle entry left in place,
                // while other group sizes stay put; the first entry's tanMaType picks x for
                // FromUp/FromDown and y for FromLeft/FromRight, so two FromUp entries at x=100 end
                // at 140 and 60.
                foreach(var item in stppc)
                {
                    // 大于1的就是有两个一样切线点的情况，需要偏移
                    if(item.Value.Count == 2)
                    {
                        switch (item.Value[0].PathTip.tanMaType)
                            {
                                    case TanMaType.FromUp:
                                    // The offsets are added to the current positions, so they
                                    // stack on whatever position Init left.
                                    item.Value[0].transform.position += new Vector3(40, 0, 0);
                                    item.Value[1].transform.position -= new Vector3(40, 0, 0);
                                    break;
                                case TanMaType.FromDown:
                                    item.Value[0].transform.position += new Vector3(40, 0, 0);
                                    item.Value[1].transform.position -= new Vector3(40, 0, 0);
                                    break;
                                case TanMaType.FromLeft:
                                    item.Value[0].transform.position += new Vector3(0, 40, 0);
                                    item.Value[1].transform.position -= new Vector3(0, 40, 0);
                                    break;
                                case TanMaType.FromRight:
                                    item.Value[0].transform.position += new Vector3(0, 40, 0);
                                    item.Value[1].transform.position -= new Vector3(0, 40, 0);
                                    break;
                            }  
                    }
                    if(item.Value.Count == 3)
                    {
                        switch (item.Value[0].PathTip.tanMaType)
                        {
                                case TanMaType.FromUp:
                                item.Value[0].transform.position += new Vector3(70, 0, 0);
                                item.Value[2].transform.position -= new Vector3(70, 0, 0);
                                break;
                            case TanMaType.FromDown:
                                item.Value[0].transform.position += new Vector3(70, 0, 0);
                                item.Value[2].transform.position -= new Vector3(70, 0, 0);
                                break;
                            case TanMaType.FromLeft:
                                item.Value[0].transform.position += new Vector3(0, 70, 0);
                                item.Value[2].transform.position -= new Vector3(0, 70, 0);
                                break;
                            case TanMaType.FromRight:
                                item.Value[0].transform.position += new Vector3(0, 70, 0);
                                item.Value[2].transform.position -= new Vector3(0, 70, 0);
                                break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The popup stays up for 1.5 seconds of scaled time before it hides.
        /// </summary>
        private IEnumerator showBounty(int bounty, Vector3 pos)
        {
            _comps.BountyText.text = string.Format("{0}", bounty);
            _comps.Bounty.transform.position = pos;
            _comps.Bounty.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            _comps.Bounty.SetActive(false);
        }
    }
}
