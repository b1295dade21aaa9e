using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CustomMapProvider : MonoBehaviour
{
    /// <summary>
    /// Also runs in edit mode and replaces the current map on every enable. PolyNav2D.current must
    /// already exist.
    /// </summary>
    private void OnEnable()
    {
        // This is an example of providing a custom map to the PolyNav2D.current singleton.
        Vector2[] boundary = new Vector2[]
        {
            new Vector2(-10, -10), // 0 - bottom left corner
            new Vector2(10, -10), // 1 - bottom right corner
            new Vector2(10, 10), // 2 - top right corner
            new Vector2(-10, 10) // 3 - top left corner
        };

        // This array stores the hole(s). An array is used here, so that you can store more than one 'hole' in the map. It is optional to do so, however.
        PolyNav2D.Polygon holePoly = new PolyNav2D.Polygon(new Vector2[]
        {
            new Vector2(-5, -5), // 0 - bottom left corner
            new Vector2(-5, 5), // 1 - top left corner
            new Vector2(5, 5), // 2 - top right corner
            new Vector2(5, -5) // 3 - bottom right corner
        });

        // This is the PolyMap which represents the poly nav map.

        List<PolyNav2D.Polygon> holes = new List<PolyNav2D.Polygon>();
        holes.Add(holePoly);

        // The walkable area is the ring between ±10 and ±5. The hole is listed in the opposite
        // winding to the boundary.
        PolyNav2D.PolyMap holeyMap = new PolyNav2D.PolyMap(new PolyNav2D.Polygon(boundary), holes.ToArray());
        PolyNav2D.current.SetCustomMap(holeyMap);
    }
}
