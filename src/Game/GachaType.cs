namespace Game
{
    /// <summary>
    /// The gacha a draw is made from (the "gachatype" number of card/getGacha). The names are
    /// also the "Type" of the GachaSetting entries of GameSetting (CommonData.GetGachaData).
    /// </summary>
    public enum GachaType
    {
        Friendship = 0,
        Normal = 1,
        Activity = 2,
        Honor = 3,
        Newbie = 4,
        General = 5,
        Equipment = 6,
    }
}
