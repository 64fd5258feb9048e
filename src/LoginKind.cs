/// <summary>
/// How a player signs in. LoginPage sends (int)kind as the first value of packet.CAuth to
/// "login/login" and keeps the name in PlayerPrefs ("OnNetLoginKind", read back with
/// Enum.Parse). pelvoNo is 2, the kind LoginPage sends as a number for the pelvoNo code sign-in.
/// </summary>
public enum LoginKind
{
    Undefined = 0,
    Inner = 1,
    pelvoNo = 2,
    Guest = 3,
    FB = 4,
    UC = 5,
    Baidu = 6,
    Weibo = 7,
}
