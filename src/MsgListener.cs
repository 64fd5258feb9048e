/*
 * Holds one callback per server message type, each invoked with the received WebMsg. The
 * constructor points most callbacks at a no-op so they can be invoked without null checks. Callers
 * replace the callbacks they need.
 */
using GLib;

public class MsgListener
{
	public MsgListener()
	{
		// The chained assignment gives these four callbacks the same no-op.
		OnLogin = OnLogout = OnPlayerEnter = OnCreatePlayerResult = _dummy;
		OnGetStamina = _dummy;
		OnFormCardGroup = _dummy;
		OnSellCard = _dummy;
		OnFeedCard = _dummy;
		OnCardRankup = _dummy;
		OnBuyGacha = _dummy;
		OnSurpassCard = _dummy;
		OnLockCard = _dummy;
        OnGetTimeNow = _dummy;
		OnEnterLevel = _dummy;
		OnLeaveLevel = _dummy;
        OnSearchContactInfo = _dummy;
        OnInviteFriend = _dummy;
        OnReplyInvitation = _dummy;
        OnRemoveFriend = _dummy;
        OnGetHelperList = _dummy;
        OnGetAppStoreProducts = _dummy;
        OnIAPVerify = _dummy;
		OnVerifyFeedback = _dummy;
		OnPurchaseProduct = _dummy;
		OnGetItemListPurchaseMoney = _dummy;
		OnPurchaseMoney = _dummy;
		OnGetPrepaidGift = _dummy;
        OnGetPromotionGift = _dummy;
		OnRedeemReward = _dummy;
        OnGetPromoCode = _dummy;
        OnGetPromoReward = _dummy;

		OnEvent_ACupOfCoffee = _dummy;
		OnReceive_ACupOfCoffee = _dummy;
    }

	/// <summary>
	/// Matches the Callback signature and ignores the message.
	/// </summary>
	void _dummy(WebMsg msg) {}

	public delegate void Callback(WebMsg msg);
	public      Callback OnLogin;
	public      Callback OnLogout;
	public      Callback OnPlayerEnter;
	public      Callback OnCreatePlayerResult;    
	public      Callback OnGetStamina;
    /// <summary>
    /// OnGetFreeGachaTimeMsg is not set in the constructor, so it stays null until assigned.
    /// </summary>
    public      Callback OnGetFreeGachaTimeMsg;
    public      Callback OnFormCardGroup;
    public      Callback OnSellCard;
	public      Callback OnFeedCard;
	public      Callback OnCardRankup;
    public      Callback OnBuyGacha;
	public      Callback OnSurpassCard;
    public      Callback OnLockCard;
	public      Callback OnEnterLevel;
	public      Callback OnLeaveLevel;
	public      Callback OnSearchContactInfo;
	public      Callback OnInviteFriend;
	public      Callback OnReplyInvitation;
	public      Callback OnRemoveFriend;
	public      Callback OnGetHelperList;
    public      Callback OnGetAppStoreProducts;
    public      Callback OnIAPVerify;
    public      Callback OnVerifyFeedback;
    public      Callback OnPurchaseProduct;
	public      Callback OnGetItemListPurchaseMoney;
    public      Callback OnPurchaseMoney;
	public      Callback OnGetPrepaidGift;
    public      Callback OnGetTimeNow;
    public      Callback OnGetPromotionGift;
	public      Callback OnRedeemReward;
    public      Callback OnGetPromoCode;
    public      Callback OnGetPromoReward;
    /// <summary>
    /// OnGetBulletins is also not set in the constructor and stays null until assigned.
    /// </summary>
    public      Callback OnGetBulletins;

	public      Callback OnEvent_ACupOfCoffee;
	public      Callback OnReceive_ACupOfCoffee;
};
