namespace Game
{
    /// <summary>
    /// Whether a level or level group can be played, as the battle lists show it.
    /// </summary>
    public enum LevelStatus
    {
        Disabled,
        Enabled,
        Locked,
        Open,
    }

    /// <summary>
    /// The LimitType column of Table/LevelGroup: what opens the group (PlayerData.EnterLevelGroupCheck).
    /// Any other value asks for a player level of ConditionValue.
    /// </summary>
    public enum LevelGroupLimit
    {
        None = 0,
        LevelCompleted = 1,
        LevelGroupCompleted = 2,
    }

    /// <summary>
    /// Kinds of level record; the player keeps only the normal one.
    /// </summary>
    public enum LevelRecordType
    {
        Normal,
    }

    /// <summary>
    /// The kind of a level group's clear reward (ClearRewardKind columns of Table/LevelGroup);
    /// BattleResultPage shows kind k with text 5000089 + k. NullKind is no reward.
    /// </summary>
    public enum RewardKind
    {
        NullKind = 0,
    }
}
