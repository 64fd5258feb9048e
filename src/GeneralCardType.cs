namespace GameAssets
{
    /// <summary>
    /// Card kinds of the CardData Type column as CardButton tells them apart.
    /// </summary>
    public enum GeneralCardType
    {
        /// <summary>A general (Game.CardType.General), whose weapon icon is tinted by its attack kind.</summary>
        Prop = 0,
    }
}
