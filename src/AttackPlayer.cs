namespace GameAssets
{
    /// <summary>
    /// Values of CardInfo.m_AtkType, the card's attack kind.
    /// </summary>
    public static class AttackPlayer
    {
        /// <summary>Attacks with the physical attack (Game.CARD_ATK_TYPE.NOR).</summary>
        public const int PlayerSingle = 0;
    }
}
