/*
 * Keeps two Bezier control points on opposite sides of this transform, which acts as the anchor.
 * When the anchor moves, both points move with it. When one point is edited, the other is placed
 * on the line through the anchor, on the far side, at its old distance. The snapshot fields hold
 * last frame's values so Update can tell which of the three changed. Gizmos are drawn only while
 * the parent CurvyPath's OnShow is set.
 */
using UnityEngine;

/// <summary>
/// 第二阶贝塞尔曲线控制
/// </summary>
[ExecuteInEditMode]
public class CurvyItem : MonoBehaviour
{
    /// <summary>
    /// 方向控制节点
    /// 记录锚点的位置
    /// </summary>
    Vector3 resBCPP, resFCPP;
    Vector3 resTrans;

    /// <summary>
    /// 对应第二阶贝塞尔曲线的两个辅助点，
    /// vectorPoint代表起始，vectorPoint2代表结束
    /// </summary>
    public Vector3 vectorPoint, vectorPoint2;

    private void Awake()
    {
        // A zero vector is taken as unset and replaced by the anchor position.
        if (vectorPoint == Vector3.zero)
        {
            vectorPoint = transform.position;
        }
        if (vectorPoint2 == Vector3.zero)
        {
            vectorPoint2 = transform.position;
        }

        resBCPP = vectorPoint;
        resFCPP = vectorPoint2;
        resTrans = transform.position;
    }

    private void Update()
    {
        // Moving the anchor moves both points by the same offset, so the handle keeps its shape.
        if (resTrans != transform.position)
        {
            vectorPoint = vectorPoint + transform.position - resTrans;
            vectorPoint2 = vectorPoint2 + transform.position - resTrans;
            resTrans = transform.position;
        }

        //每当锚点X改变时，控制点X跟着随动
        if (resBCPP != vectorPoint)
        {
            // Example: with the anchor at (0,0,0), vectorPoint at (-1,0,0) and vectorPoint2 at
            // distance 2, vectorPoint2 becomes (2,0,0). If vectorPoint sits on the anchor, the
            // direction is zero and vectorPoint2 falls onto the anchor.
            vectorPoint2 = (transform.position - vectorPoint).normalized * Vector3.Distance(vectorPoint2, transform.position) + transform.position;
        }
        else if (resFCPP != vectorPoint2)
        {
            // Because of the else-if, an edit to vectorPoint wins if both points changed in the
            // same frame.
            vectorPoint = (transform.position - vectorPoint2).normalized * Vector3.Distance(vectorPoint, transform.position) + transform.position;
        }
        // The snapshots are taken after the adjustment, so the next frame reacts only to new
        // edits.
        resBCPP = vectorPoint;
        resFCPP = vectorPoint2;
    }


    private void OnDrawGizmos()
    {
        // Needs a PelneVik.CurvyPath on this object or one of its parents.
        bool isShow = GetComponentInParent<PelneVik.CurvyPath>().OnShow;
        if (isShow)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(vectorPoint, vectorPoint2);
            Gizmos.DrawSphere(vectorPoint, 20);
            Gizmos.DrawSphere(vectorPoint2, 20);

        }
    }


}
