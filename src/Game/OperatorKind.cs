namespace Game
{
    /// <summary>
    /// The operator that publishes a build, read by name from the Config's "Operator" setting
    /// (GameApp._LoadConfig; an empty or unknown name gives None). The value is also an index:
    /// UpdatePage sets GooglePlay.KeyIndex and AppleStore.AppIDIndex to (int)Operator, so the
    /// order is the order of AppleStore's APP_ID_LIST.
    /// </summary>
    public enum OperatorKind
    {
        None = 0,
        OnNet = 1,
        InterServ = 2,
        Global = 3,
        UnityGame = 4,
        InterServCN = 5,
    }
}
