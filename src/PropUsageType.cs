namespace GameAssets
{
    /// <summary>
    /// Values of the CardData Usage column (a UIContent text id).
    /// </summary>
    public enum PropUsageType
    {
        /// <summary>A battle card, shown with its weapon type's icon; materials show the props icon.</summary>
        Share = 900000,
    }
}
