/*
 * Drives a boss soul meter. Show resets it with the boss head hidden and the meter and lights
 * visible. PowerAdd sets the fill from a value measured against PowerMax and lights more stage
 * objects as thresholds are reached. PowerClose and LightClose hide parts by scaling them to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossPowerUI:MonoBehaviour
{
    [SerializeField] private GameObject BossHead;
    [SerializeField] private GameObject Powers;
    [SerializeField] private GameObject Lights;
    [SerializeField] private Image Power;
    [SerializeField,Header("灵魂条最大值")] private int PowerMax;
    [SerializeField,Header("技能生效波次，需两个为一次，第一个值为开启波次，第二个值为关闭波次")] public List<int> BossSkillCastTurns;
    [SerializeField] private int PowerNum;
    [SerializeField,Header("每个灵魂阶段开启数值")] private List<int> LightOpenValue;
    [SerializeField,Header("每个灵魂阶段对应的实体")] private List<GameObject> LightsObj;
    [Header("灵魂飞向的终点位置")]
    public Transform SoulPos;
    [Header("灵魂的飞行速度")]
    public float SoulSpeed;
    public int LightCount;
    [Header("Boss的名称")] public string BossName;
    [Header("Boss的路线")]
    public int PathLineBoss;

    public void Show()
    {
        for (int i = 0; i < LightsObj.Count; i++)
        {
            LightsObj[i].SetActive(false);
        }
        Power.fillAmount = 0;
        BossHead.transform.localScale = Vector3.zero;
        Powers.transform.localScale = Vector3.one;
        Lights.transform.localScale = Vector3.one;
    }

    public void PowerClose()
    {
        BossHead.transform.localScale = Vector3.one;
        Powers.transform.localScale = Vector3.zero;
    }

    public void LightClose()
    {
        Lights.transform.localScale = Vector3.zero;
    }

    public void PowerAdd(int _power)
    {
        PowerNum = _power;
        // Fill is PowerNum over PowerMax as a float, e.g. 30 of 120 gives 0.25; PowerMax must be
        // nonzero.
        Power.fillAmount = (1f * PowerNum) / PowerMax;
        // At most one stage opens per call, e.g. thresholds 10 and 20 with a value of 25 open only
        // the first; the next call with 25 opens the second.
        if (LightCount < LightOpenValue.Count&&LightOpenValue[LightCount] <= PowerNum)
        {
            LightCount++;
            // Lights 0 to LightCount-1 are switched on again each time, so LightsObj needs at
            // least as many entries as LightOpenValue.
            for (int i = 0; i < LightCount; i++)
            {
                LightsObj[i].SetActive(true);
            }
        }
    }
}
