namespace Game
{
    /// <summary>
    /// How a level opens (Level table column OpenType): ForeLevelRequired opens it once the level
    /// before it in its group is cleared; any other value leaves it open.
    /// </summary>
    public enum OpenType
    {
        ForeLevelRequired = 1,
    }
}
