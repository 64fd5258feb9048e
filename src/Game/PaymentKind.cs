namespace Game
{
    /// <summary>
    /// A way to pay. The server's "store/itemlist" tags each product with one as its "type" int
    /// (AppStoreProductsMsg pre-fills the kinds from AppStore up to 8), and GameSettings'
    /// OperatorPayments lists them by name. None marks products without a pay route.
    /// </summary>
    public enum PaymentKind
    {
        None = 0,
        AppStore = 1,
        Google = 2,
        Hami = 3,
        TWM = 4,
        Gateway = 5,
        Tstore = 6,
        UC = 7,
        Baidu = 8,
    }
}
