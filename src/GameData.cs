/*
 * Serializable nested data for a stage's waves: GameData lists WaveTime entries, each wave maps
 * ids to CrossData, each cross maps ids to LineData, and each line maps float keys to the ItemData
 * units placed on it.
 */
using System.Collections.Generic;

[System.Serializable]
public class GameData
{
    public string StageId { get; set; }
    public int WaveWaitTime { get; set; }
    public List<WaveTime> waveTimes { get; set; }
}
[System.Serializable]
public class WaveTime
{
    public int Id { get; set; }
    public string Detail { get; set; }
    /// <summary>
    /// Cross矿
    /// </summary>
    public Dictionary<int, CrossData> Crosses { get; set; }
}
[System.Serializable]
public class CrossData
{
    public int Id { get; set; }
    public string Name { get; set; }
    public Dictionary<int,LineData> lines { get; set; }
}
[System.Serializable]
public class LineData
{
    public int LineId { get; set; }
    public int OwnId { get; set; }
    /// <summary>
    /// Float keys must match exactly on lookup, so a value computed differently from the stored one
    /// can miss.
    /// </summary>
    public Dictionary<float, ItemData> UnitItems { get; set; }
}

[System.Serializable]
public class ItemData
{
    public string IconId { get; set; }
    public bool IsRandom { get; set; }   
    /// MarksPoint index/n 举例 n = 3, 0.333 = 1/3   n = 4, 0.25 = 1/4
    public float MarksId { get; set; }
    /// <summary>
    /// 随机
    /// </summary>
    public int LinesId { get; set; }
    public List<int> RandomLines { get; set; }
}
