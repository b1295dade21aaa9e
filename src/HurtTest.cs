using UnityEngine;

public class HurtTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 dmgRange = new Vector2(10, 10);
        float val;
        // Equal bounds skip the roll. Otherwise it spans midpoint to max: x=10, y=20 gives 15 to
        // 20.
        if ((dmgRange.x) == (dmgRange.y))
        {
            val = dmgRange.x;
        }
        else
        {
            val = Random.Range((dmgRange.x + dmgRange.y) / 2, dmgRange.y * 1);
        }
        // Rounds up, so 15.2 becomes 16.
        int ceilVal = Mathf.CeilToInt(val);

        Debug.Log(
            string.Format("val:{0}, ceilVal:{1}", val.ToString(), ceilVal));
    }
}
