/*
 * Forwards 2D trigger entries to whichever PointGO or PointSpine was registered through Init. It
 * passes the entering collider's GameObject name so the task can compare it with its target.
 */
using UnityEngine;

public class TriggerPoint : MonoBehaviour
{

    private PointGO pg;
    private PointSpine ps;   

    public void Init(PointGO pointGO)
    {
        this.pg = pointGO;
    }

    public void Init(PointSpine pointGO)
    {
        this.ps = pointGO;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {

        if (pg != null)
        {
            pg.Show(other.name);
        }
        if(ps != null)
        {
            ps.Show(other.name);
        }
    }

}
