// Stand-in of the Baidu DuoKu (Dk) SDK's JSON keys (DkProtocolKeys): the field names BDMediator reads from the SDK's
// decoded answers (state code, message, order ID, user ID, user name, session ID). The SDK's own strings are not at
// hand: each key is its constant's name in lower case.

/// <summary>
/// Field names of the DuoKu SDK's answers.
/// </summary>
public static class DkProtocolKeys
{
    public const string FUNCTION_STATE_CODE = "function_state_code";
    public const string FUNCTION_MESSAGE = "function_message";
    public const string FUNCTION_ORDER_ID = "function_order_id";
    public const string USER_ID = "user_id";
    public const string USER_NAME = "user_name";
    public const string USER_SESSIONID = "user_sessionid";
}
