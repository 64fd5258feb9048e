/// <summary>
/// Report record for one level: a name id, a type and twelve AI state flags, all false at first,
/// two of which have named indices.
/// </summary>
public class LevelReportData
{
    public int m_NameID;
    public int m_Type;
    public bool[] m_AIStates;  // AI 狀態

    public static int DODGE_INDEX = 4;   // 閃避
    public static int ESCAPE_INDEX = 11;  // 出界

    public LevelReportData()
    {
        m_AIStates = new bool[12];

        for (int i = 0; i < m_AIStates.Length; ++i)
            m_AIStates[i] = false;
    }


}
