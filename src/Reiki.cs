/// <summary>
/// A reiki (spirit) in one of a card's three slots: its skill and level, from player/getCardReiki
/// and the card replies (Game.SkillTable.CreateReiki).
/// </summary>
public class Reiki
{
    /// <summary>
    /// The id of the card that holds it.
    /// </summary>
    public string CardID = string.Empty;
    /// <summary>
    /// The slot, 0 to 2.
    /// </summary>
    public int m_index;
    public int m_skill_id;
    public int m_level;
    public Game.SkillLvInfo m_skillLvInfo;

    public Reiki()
    {
    }
}
