/// <summary>
/// How a card's skill is shown: the order of the skill type labels.
/// </summary>
public enum SkillType
{
    Active = 0,
    Passive = 1,
    Capton = 2,
    SkillBook = 3,
}
