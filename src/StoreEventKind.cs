/// <summary>
/// Names of store event kinds under which the store item compares StoreEvent.kind. The kinds
/// themselves are StoreEvent.Kind: the one-time first-buy double is OnceGoldCoinBonus, and Money
/// is the other kind, the bonus on every gold coin purchase.
/// </summary>
public static class StoreEventKind
{
    public const StoreEvent.Kind Money = StoreEvent.Kind.GoldCoinBonus;
}
