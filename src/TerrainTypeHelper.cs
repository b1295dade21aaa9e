/*
 * Bit-flag helpers for a seven-flag TerrainType. An array counts as everything when it has exactly
 * seven entries, and a single value counts as everything when all seven low bits are set. Combine
 * ORs an array into one value.
 */
using UnityEngine;

public static class TerrainTypeHelper
{
    private static int maxLength = 7;
    public static bool Everything(this TerrainType[] terrainTypes)
    {
        if (terrainTypes == null) { return false; }
        if (terrainTypes.Length != maxLength) { return false; }
        return true;
    }

    public static bool Everything(TerrainType terrainType)
    {
        // 2^7 - 1 is 127, which has all seven low bits set.
        return ((int)terrainType == (int)(Mathf.Pow(2, maxLength) - 1));
    }

    public static TerrainType Combine(TerrainType[] terrainTypes)
    {
        int sum = 0;
        foreach (TerrainType terrainType in terrainTypes)
        {
            int intValue = (int)terrainType;
            // OR ignores duplicates, and an empty array yields 0.
            sum = sum | intValue;
        }
        return (TerrainType)sum;
    }
}
