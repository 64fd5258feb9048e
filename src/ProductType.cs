/// <summary>
/// What "store/purchaseProduct" buys with gold coins. PurchaseProductMsg sends (int)type and
/// reads the reply's "type" back, None when it is missing.
/// </summary>
public enum ProductType
{
    None = 0,
    ExtendCardCapacity = 1,
    ExtendFriendNum = 2,
    RecoverStamina = 3,
    Revive = 4,
    RecoverAllVitality = 5,
}
