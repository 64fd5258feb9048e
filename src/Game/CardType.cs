namespace Game
{
    /// <summary>
    /// The Type column of Table/CardData. The values are indexes too: FeedCardPage picks its
    /// texts by type, and a material's feed type is the type plus one.
    /// </summary>
    public enum CardType
    {
        None = -1,
        General = 0,
        Equipment = 1,
    }

    /// <summary>
    /// Values of CardInfo.m_AtkType: NOR attacks with the physical attack (CharacterAttribute
    /// uses the magic attack for any other value).
    /// </summary>
    public static class CARD_ATK_TYPE
    {
        public const int NOR = 0;
    }
}
