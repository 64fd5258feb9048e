using Game;

/// <summary>
/// What the lobby hands to the battle scene (CrossSceneDataModel objectTable "BattleData", and
/// "EnemyData" for the PvP opponent): the level, the party's cards and the equipment cards.
/// </summary>
public class BattleInputData
{
    public int LevelID;

    /// <summary>
    /// Common.MaxGeneralCardNum general cards, then the helper's card in the last slot; empty slots
    /// are null.
    /// </summary>
    public Card[] Characters;

    public Card[] Equipments;

    /// <summary>
    /// The helper whose card is last in Characters; null when there is none.
    /// </summary>
    public ContactInfo helperInfo;
}
