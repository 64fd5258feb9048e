namespace Game
{
    /// <summary>
    /// Constants of the player data the server sends.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// The detail argument of PlayerData.SerializeFromJson: Detail reads the whole player
        /// (player/getPlayer), Attribute only refreshes the level, currencies, stamina, vitality
        /// and timers (the "player" and "detail" objects of the card, level and PVP replies).
        /// </summary>
        public static class SerializeType
        {
            public const int Detail = 0;
            public const int Attribute = 1;
        }
    }
}
