/// <summary>
/// The player's party in battle.
/// </summary>
public static class PlayerControlMgr
{
    /// <summary>
    /// Slots of BattleInputData.Characters: the main PC first and the helper's card last.
    /// </summary>
    public enum Actors
    {
        ACTOR_MAINPC = 0,
        ACTOR_BACKUP_02 = 3,
        ACTOR_COUNT = 4,
    }
}
