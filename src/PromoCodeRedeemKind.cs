/// <summary>
/// The "result" int of "promo/redeemReward" (PromoCodeRedeemMsg.m_iResult), which
/// PromoCodeRedeemedPage casts to this. An empty code is answered locally as 1, Unknown.
/// </summary>
public enum PromoCodeRedeemKind
{
    OK = 0,
    Unknown = 1,
    Expired = 2,
    Exhausted = 3,
    Redeemed = 4,
}
