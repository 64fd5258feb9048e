/// <summary>
/// Body of store/gatewayOrderPage: the session says whose order page it is, so it carries nothing
/// and is sent as "{}".
/// </summary>
public class dp
{
}
