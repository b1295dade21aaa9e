/*
 * Positions an arrow along the polyline in LinePath.pointList at a travelled distance and turns it
 * to face the next point. SetPos jumps to an absolute distance. SetPosSync adds a per-frame step
 * to the stored distance and wraps it at the path length plus AddValue from the SoldierRoadManager
 * on LinePath's parent. Both go through GetPos, which also overwrites the stored distance.
 */
using UnityEngine;
using PelneVik;

public class ArrowMove : MonoBehaviour
{
    int CurPathIdx = 0;
    public CurvyPath LinePath;

    float distance = 0;

    public void SetPos(float dis)
    {
        transform.localPosition = GetPos(dis);
    }

    public void SetPosSync(float dis)
    {
        distance = distance + dis;
        // Wrapping subtracts the full loop length, so overshoot carries over: with totalDis 130
        // and AddValue 30, a distance of 165 becomes 5.
        if (distance>= LinePath.totalDis + LinePath.gameObject.transform.parent.GetComponent<SoldierRoadManager>().AddValue)
        {
            distance = distance - (LinePath.totalDis + LinePath.gameObject.transform.parent.GetComponent<SoldierRoadManager>().AddValue);
        }
        transform.localPosition = GetPos(distance);
    }

    Vector3 GetPos(float dis)
    {
        float AddDis = 0;
        distance = dis;
        for (int i = 0; i < LinePath.pointList.Count - 1; i++)
        {
            AddDis += Vector3.Distance(LinePath.pointList[i], LinePath.pointList[i + 1]);

            // The first segment whose cumulative end reaches dis is used, and the point is found
            // by stepping back from that segment's end by the excess. With segments of 30 and 50
            // and dis 40, AddDis is 80, so the arrow sits 40 back from point 2, which is 10 past
            // point 1. Past the end, the last point is returned.
            if (AddDis >= dis)
            {
                Vector3 direction = (LinePath.pointList[i + 1] - transform.localPosition).normalized;
                if (direction != Vector3.zero)
                {
                    transform.localEulerAngles = new Vector3(0, 0, -Worlds.Battle.SpineAnimUtil.V2R(direction));
                }
                return BetweenPoint(LinePath.pointList[i + 1], LinePath.pointList[i], AddDis - dis);
            }
        }
        return LinePath.pointList[LinePath.pointList.Count-1];
    }

    public static float GetAngle(Transform trs, Transform target)
    {
        Vector3 v = target.transform.position - trs.transform.position;
        v = v.normalized;
        float tan = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        tan = (tan < 0f ? tan + 360f : tan);
        trs.eulerAngles = new Vector3(0, 0, tan);
        return tan;
    }

    // 线性比例
    public static Vector3 BetweenPoint(Vector3 start, Vector3 end, float progress)
    {
        return (end - start).normalized * progress + start;
    }
}
