/// <summary>
/// Values of ABFMainController.GameState, the battle phase number.
/// </summary>
public static class GameState
{
    /// <summary>The fight is running.</summary>
    public const int InGame = 2;
}
