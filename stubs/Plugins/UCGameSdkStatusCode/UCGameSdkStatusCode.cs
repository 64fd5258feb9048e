// Stand-in of the UC (9game) GameSDK's status codes (UCGameSdkStatusCode): the code of a successful SDK call, as
// UCMediator compares the callback codes with it (its other codes, such as -500 and -600, are negative).

/// <summary>
/// Codes of the UC GameSDK's callbacks.
/// </summary>
public static class UCGameSdkStatusCode
{
    public const int SUCCESS = 0;
}
