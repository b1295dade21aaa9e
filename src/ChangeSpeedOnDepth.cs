/*
 * Each frame, sets the sibling PolyNavAgent's maxSpeed from the object's height, so it moves at
 * maxSpeed at or below minY and at minSpeed at or above maxY.
 */
using UnityEngine;

/// <summary>
/// 基于位置的高度改变速度
/// </summary>
public class ChangeSpeedOnDepth : MonoBehaviour
{
    public float minY;
    private PolyNavAgent _agent = null;

    private PolyNavAgent agent
    {
        get
        {
            if (_agent == null)
            {
                return _agent = GetComponent<PolyNavAgent>();
            }
            return _agent;
        }
    }

    public float maxSpeed = 5, maxY = 5, minSpeed = 1;

    void Update()
    {
        // InverseLerp clamps to 0..1, so with minY 0, maxY 5 and y 2.5 the value is 0.5 and
        // Lerp(5, 1, 0.5) gives a speed of 3.
        float val = Mathf.InverseLerp(minY, maxY, transform.position.y);
        agent.maxSpeed = Mathf.Lerp(maxSpeed, minSpeed, val);
    }
}
