/*
 * Manages the moving arrow hints that preview a soldier route. Start collects the CurvyPathTip
 * children, and a soldier line number maps to the first tip whose GetLine accepts it. ShowArrow
 * lays out pooled ArrowMove objects every ArrowItem units along that tip's curvyPath and its
 * NextPath, if present, then sets isStart so Update advances the pooled arrows each frame.
 * CloseArrow hides them and stops movement but keeps the pools. Each ArrowMove reads AddValue back
 * to decide when to wrap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Worlds.Battle;
using PelneVik;

/// <summary>
/// 兵的移动路线的管理器
/// </summary>
public class SoldierRoadManager : MonoBehaviour
{
    public Transform ArrowPanel;
    private List<GameObject> arrowMoves = new List<GameObject>();
    private List<GameObject> NextArrowMoves = new List<GameObject>();
    /// <summary>
    /// Filled in child order in Start; a path id is an index into this list.
    /// </summary>
    public List<CurvyPathTip> curvyPathTips = new List<CurvyPathTip>();
    /// <summary>
    /// 路径点间隔距离
    /// </summary>
    int ArrowItem = 40;
    int PathId;
    bool isStart;
    float speed = 100f;
    /// <summary>
    /// 额外赋值
    /// </summary>
    public float AddValue;
    
    private void Start()
    {
        ArrowPanel.transform.localPosition = new Vector3(-this.transform.localPosition.x, -this.transform.localPosition.y, 0);
        battleRender = GetComponent<Worlds.Battle.BattleRenderHeight>();
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<CurvyPathTip>() != null)
            {
                CurvyPathTip curvyPathTip = transform.GetChild(i).GetComponent<CurvyPathTip>();
                curvyPathTips.Add(curvyPathTip);
            }
        }
    }

    /// <summary>
    /// 传入兵的路线编号，获取道路编号
    /// </summary>
    /// <param name="SoldierLine"></param>
    public int GetTanMaRoad(int SoldierLine)
    {
        return curvyPathTips[GetPathId(SoldierLine)].RoadId;
    }
    public Worlds.Battle.BattleRenderHeight battleRender;
    public CurvyPathTip GetCurvyPathTip(int SoldierLine)
    {
        // Returns null when no tip accepts the line; GetPathId runs twice here and logs its error
        // on failure.
        if (GetPathId(SoldierLine)<0)
        {
            return null;
        }
        else
        {
            return curvyPathTips[GetPathId(SoldierLine)];
        }
    }
    public int GetPathId(int SoldierLine)
    {
        // Tips are checked in list order, so when several accept the same line the lowest index
        // wins.
        for (int i = 0; i < curvyPathTips.Count; i++)
        {
            if (curvyPathTips[i].GetLine(SoldierLine))
            {
                return i;
            }
        }
        Debug.LogError(string.Format("路线{0}获取异常", SoldierLine));
        return -1;
    }
    /// <summary>
    /// 传入兵的路线编号
    /// </summary>
    public void ShowArrow(int SoldierLine)
    {
        CloseArrow();
        PathId = GetPathId(SoldierLine);
        if (PathId < 0)
        {
            Debug.LogError("出兵提示路线异常");
            return;
        }
        if (battleRender != null)
        {
            battleRender.RenderType = curvyPathTips[PathId].terrain;
        }
        else
        {
            Debug.LogError("出兵提示层级未设置");
        }
        ArrowPanel.gameObject.SetActive(true);
        // At most 300 arrows are placed per path. The first i whose offset passes the path length
        // stops placement and stores the overshoot. For totalDis 130, arrows go at 0, 40, 80 and
        // 120; then i = 4 gives AddValue = 160 − 130 = 30, so wrapping at 160 keeps the 40-unit
        // spacing across the loop.
        for (int i = 0; i < 300; i++)
        {
            if ((i * ArrowItem) > curvyPathTips[PathId].curvyPath.totalDis)
            {
                AddValue = (i * ArrowItem) - curvyPathTips[PathId].curvyPath.totalDis;
                break;
            }
            // There is no pooled arrow at this index yet, so a new one is created asynchronously;
            // existing arrows are reactivated and retargeted instead.
            if (arrowMoves.Count - 1 < i)
            {
                ArrowShow(i * ArrowItem);
            }
            else
            {
                arrowMoves[i].SetActive(true);
                arrowMoves[i].GetComponent<ArrowMove>().LinePath = curvyPathTips[PathId].curvyPath;
                arrowMoves[i].GetComponent<ArrowMove>().SetPos(i * ArrowItem);
            }
        }
        // The second pass overwrites AddValue with NextPath's overshoot, and both pools then wrap
        // with that value. isStart turns on only after layout, in either branch.
        if (curvyPathTips[PathId].NextPath != null)
        {
            for (int i = 0; i < 300; i++)
            {
                if ((i * ArrowItem) > curvyPathTips[PathId].NextPath.totalDis)
                {
                    AddValue = (i * ArrowItem) - curvyPathTips[PathId].NextPath.totalDis;
                    isStart = true;
                    break;
                }
                if (NextArrowMoves.Count - 1 < i)
                {
                    ArrowShow(i * ArrowItem,2);
                }
                else
                {
                    NextArrowMoves[i].SetActive(true);
                    NextArrowMoves[i].GetComponent<ArrowMove>().LinePath = curvyPathTips[PathId].NextPath;
                    NextArrowMoves[i].GetComponent<ArrowMove>().SetPos(i * ArrowItem);
                }
            }
        }
        else
        {
            isStart = true;
        }
    }

    public void CloseArrow()
    {
        ArrowPanel.gameObject.SetActive(false);
        // Arrows stay in their pools for reuse by the next ShowArrow.
        for (int i = 0; i < arrowMoves.Count; i++)
        {
            arrowMoves[i].SetActive(false);
        }
        for (int i = 0; i < NextArrowMoves.Count; i++)
        {
            NextArrowMoves[i].SetActive(false);
        }
        isStart = false;
    }

    async void ArrowShow(float dis,int arrows = 0)
    {
        // Instantiation finishes in a later frame, so the LinePath and the list the arrow joins
        // are taken from PathId at that moment, not at the call.
        var instObj = await Addressables
            .InstantiateAsync("Assets/ArrowShow.prefab", null,
                instantiateInWorldSpace: false).Task;
        instObj.transform.SetParent(ArrowPanel);
        switch (arrows)
        {
            // 0 joins the main pool and 2 the NextPath pool; 1 joins neither list, and any other
            // value logs an error.
            case 0:
                instObj.GetComponent<ArrowMove>().LinePath = curvyPathTips[PathId].curvyPath;
                arrowMoves.Add(instObj);
                break;
            case 2:
                instObj.GetComponent<ArrowMove>().LinePath = curvyPathTips[PathId].NextPath;
                NextArrowMoves.Add(instObj);
                break;
            case 1:
                break;
            default:
                Debug.LogError("箭头取值异常");
                break;
        }
        instObj.GetComponent<ArrowMove>().SetPos(dis);
    }
    void SyncPos()
    {
        for (int i = 0; i < arrowMoves.Count; i++)
        {
            // Each arrow advances speed × Time.deltaTime units, i.e. 100 units per second, about
            // 1.67 units per frame at 60 fps. Inactive arrows still in the lists are advanced too.
            arrowMoves[i].GetComponent<ArrowMove>().SetPosSync(speed * Time.deltaTime);
        }
        for (int i = 0; i < NextArrowMoves.Count; i++)
        {
            NextArrowMoves[i].GetComponent<ArrowMove>().SetPosSync(speed * Time.deltaTime);
        }
    }

    void Update()
    {
        if (isStart)
        {
            SyncPos();
        }
    }
}
