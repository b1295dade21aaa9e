using UnityEngine;

/// <summary>
/// 方块点击移动脚本
/// </summary>
// We need a PolyNavAgent component.
[RequireComponent(typeof(PolyNavAgent))]
public class ClickToMove : MonoBehaviour
{
    private PolyNavAgent _agent = null;

    // When you get the "agent" property,
    // it will cache it's reference and return it to you.
    // The next time you need it, it will just return it to you
    // rather than use GetComponent, which can be slower.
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

    /// <summary>
    /// Holding the button re-targets every frame, so the agent follows a dragged cursor. Releasing
    /// keeps the last target.
    /// </summary>
    void Update()
    {
        // If the left mouse button is pressed down.
        if (Input.GetMouseButton(0))
        {
            // We can set the destination ourselves like this:
            agent.SetDestination(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
    }
}
