using System.Collections.Generic;

/// <summary>
/// One step of the lobby tutorial: the buttons it enables and marks, the button that moves on, the
/// tip it shows, and the steps before and after it.
/// </summary>
public class PlayerTrainingData : GUtEntry
{
    public string m_Step = string.Empty;
    /// <summary>
    /// Empty on the last step.
    /// </summary>
    public string m_NextStep = string.Empty;
    /// <summary>
    /// Where a player who left the lobby during this step comes back to.
    /// </summary>
    public string m_BackStep = string.Empty;
    /// <summary>
    /// The CourseComponent id whose press moves on.
    /// </summary>
    public string ActiveventBtn = string.Empty;
    /// <summary>
    /// The CourseComponent ids enabled during the step, the others are disabled; null when none.
    /// </summary>
    public List<string> EnableBtns;
    /// <summary>
    /// The ids the mark may point at; the first is marked. Never empty: an empty cell gives one
    /// empty id.
    /// </summary>
    public List<string> m_MarkBtns = new List<string>();
    public TrainingMarkManager.MarkTpye m_MarkType;
    public TrainingAVGManager.AVGType m_AVGType;
    /// <summary>
    /// The tip's text id.
    /// </summary>
    public int m_AVGTipID;

    /// <summary>
    /// The column order is fixed: step, next step, back step, active button, enabled buttons, marked
    /// buttons, mark type, tip type, tip text id. Button lists are ';'-separated.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int c = -1;
        m_Step = sRow[++c];
        m_NextStep = _ToString(sRow, ++c);
        m_BackStep = _ToString(sRow, ++c);
        ActiveventBtn = _ToString(sRow, ++c);
        string enable = _ToString(sRow, ++c);
        EnableBtns = enable.Length == 0 ? null : new List<string>(enable.Split(';'));
        m_MarkBtns = new List<string>(_ToString(sRow, ++c).Split(';'));
        m_MarkType = (TrainingMarkManager.MarkTpye)_ToInt32(sRow, ++c, 0);
        m_AVGType = (TrainingAVGManager.AVGType)_ToInt32(sRow, ++c, 0);
        m_AVGTipID = _ToInt32(sRow, ++c, 0);
    }

    private static string _ToString(string[] sRow, int index)
    {
        return index < sRow.Length ? sRow[index] : string.Empty;
    }
}
