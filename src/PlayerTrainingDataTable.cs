using System.Collections.Generic;

/// <summary>
/// Table/PlayerTraining (and PlayerTrainingV2 for players made with PlayerInitialDataV2): the lobby
/// tutorial's steps, keyed by step name.
/// </summary>
public class PlayerTrainingDataTable : GUtTable
{
    public Dictionary<string, PlayerTrainingData> m_mapEntry = new Dictionary<string, PlayerTrainingData>();

    public PlayerTrainingDataTable(string fn)
        : base(fn)
    {
    }

    /// <summary>
    /// Returns null on a duplicate key, so only the first row for a step is kept.
    /// </summary>
    protected override GUtEntry _MakeEntry(string sKey)
    {
        if (m_mapEntry.ContainsKey(sKey))
        {
            return null;
        }
        PlayerTrainingData e = new PlayerTrainingData();
        m_mapEntry.Add(sKey, e);
        return e;
    }

    public Dictionary<string, PlayerTrainingData> Data
    {
        get
        {
            return m_mapEntry;
        }
    }
}
