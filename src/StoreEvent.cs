using System;

using Game;

public class StoreEvent
{
    #region Variable
    public string id = "";
    public enum Kind
    {
        OnceGoldCoinBonus, //一次性金幣加倍
        GoldCoinBonus,     //金幣加倍
        Num,
    }
    public Kind kind;
    public double ratio = 1.0;

    public DateTimeOffset startTime;
    public DateTimeOffset endTime;

    // whether user has a record or not. ( whether he ever buy a "OnceGoldCoinBonus" )
    public bool recordExists;
    #endregion
	public StoreEvent () {}

    public bool NotEqual(StoreEvent e) {
        // A null argument counts as equal, so it never reports a change.
        if (e == null) return false;
        else return e.id != id || e.kind != kind || e.ratio != ratio || e.startTime != startTime || e.endTime != endTime;
    }

}
