/*
 * Tags an object with a terrain type and puts it on the Terrain layer. GetTerrainType casts the
 * inspector enum by value, so both enums must line up.
 */
using UnityEngine;

namespace Worlds.Battle
{
    //地形类型
    public class TerrainTypeComp : MonoBehaviour, ITerrainType
    {
        public TerrainTypeObj terrainType = TerrainTypeObj.道路;

        public TerrainType GetTerrainType()
        {
            return (TerrainType)terrainType;
        }

        void Awake()
        {
            gameObject.layer = Layers.Terrain;
        }
    }
}
