/// <summary>
/// Values of ABFMainController.GameState, the battle phase number.
/// </summary>
public static class GAME_STATE
{
    /// <summary>The fight is running.</summary>
    public const int GS_PLAY = 2;
}
