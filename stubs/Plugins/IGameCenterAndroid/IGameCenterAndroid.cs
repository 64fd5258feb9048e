// Stand-in of the Android game-service sign-in (IGameCenterAndroid): there is no device and no game service, so
// it keeps IGameCenter's calls, which do nothing, and nobody is signed in.
// It derives from the game's IGameCenter, so it compiles with the game's code.

/// <summary>
/// The game-service sign-in that IGameCenter.Instance creates: no service here.
/// </summary>
public class IGameCenterAndroid : IGameCenter
{
}
