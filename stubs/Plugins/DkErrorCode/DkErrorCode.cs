// Stand-in of the Baidu DuoKu (Dk) SDK's state codes (DkErrorCode): the "function state code" values BDMediator
// compares in the SDK's login, change-user and recharge answers. The SDK's own numbers are not at hand: these are
// distinct and none is 0, so an answer without a state code (read as 0) matches none of them, a recharge included.

/// <summary>
/// State codes of the DuoKu SDK's answers.
/// </summary>
public static class DkErrorCode
{
    public const int DK_LOGIN_SUCCESS = 1;
    public const int DK_LOGIN_CANCELED = 2;
    public const int DK_NEEDLOGIN = 3;
    public const int DK_CHANGE_USER = 4;
    public const int DK_ORDER_NEED_CHECK = 5;
    public const int DK_ORDER_NOT_CHECK = 6;
}
