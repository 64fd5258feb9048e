// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// The numbers the server puts on the wire for the client's enums. The client reads each of them
// as an int and casts it to its own enum, so the values here and the client's enums must agree.
namespace GameServer
{
    /// <summary>
    /// "errorcode" of a reply. 0 is success; 2 and 6 are the values LoginPage tests for.
    /// </summary>
    public static class ErrorCode
    {
        public const int OK = 0;
        public const int Unknown = 1;
        public const int Version = 2;
        public const int Session = 3;
        public const int Logical = 4;
        public const int DataVersion = 6;
    }

    /// <summary>
    /// Mail and reward attachments; the order of Mail.UpdateText and SystemMailInfo (kinds 1 to 6).
    /// </summary>
    public static class AttachmentKind
    {
        public const int None = 0;
        public const int Card = 1;
        public const int SilverCoin = 2;
        public const int GoldCoin = 3;
        public const int FriendshipValue = 4;
        public const int HonorValue = 5;
        public const int SpiritPower = 6;
    }

    /// <summary>
    /// "result" of mail/attachment (Mail.AttachmentResultType.GotSuccess is 0).
    /// </summary>
    public static class AttachmentResult
    {
        public const int GotSuccess = 0;
        public const int OtherFault = 1;
    }

    /// <summary>
    /// "gachatype" of card/getGacha.
    /// </summary>
    public static class GachaType
    {
        public const int Friendship = 0;
        public const int Normal = 1;
        public const int Activity = 2;
        public const int Honor = 3;
        public const int Newbie = 4;
        public const int General = 5;
        public const int Equipment = 6;

        /// <summary>
        /// The names GameSetting's GachaSetting entries use in "Type", indexed by the values above.
        /// </summary>
        public static readonly string[] Names = { "Friendship", "Normal", "Activity", "Honor", "Newbie", "General", "Equipment" };
    }

    /// <summary>
    /// "type" of store/purchaseProduct.
    /// </summary>
    public static class ProductType
    {
        public const int None = 0;
        public const int ExtendCardCapacity = 1;
        public const int ExtendFriendNum = 2;
        public const int RecoverStamina = 3;
        public const int Revive = 4;
        public const int RecoverAllVitality = 5;
    }

    /// <summary>
    /// "result" of store/purchaseProduct (OK, Success and Succeed are one value).
    /// </summary>
    public static class PurchaseProductResult
    {
        public const int OK = 0;
        public const int Duplicated = 1;
        public const int MaxCapacity = 2;
        public const int NotEnoughtCoin = 3;
        public const int Error = 4;
    }

    /// <summary>
    /// "result" of store/purchaseMoney.
    /// </summary>
    public static class PurchaseMoneyResult
    {
        public const int OK = 0;
        public const int MaxCapacity = 1;
        public const int NotEnoughtCoin = 2;
        public const int Error = 3;
    }

    /// <summary>
    /// "status" of store/verifyFeedback (VerifyFeedbackMsg.Result).
    /// </summary>
    public static class VerifyFeedbackResult
    {
        public const int Wait = 1;
    }

    /// <summary>
    /// "type" of store/itemlist products: PaymentKind.AppStore up to the last kind the client
    /// pre-fills (8).
    /// </summary>
    public static class PaymentKind
    {
        public const int First = 1;
        public const int Last = 8;
    }

    /// <summary>
    /// "result" of player/getStaminaPackage.
    /// </summary>
    public static class StaminaPackageResult
    {
        public const int Success = 0;
        public const int MaxValue = 1;
        public const int Error = 2;
    }

    /// <summary>
    /// "result" of player/formCardGroup (the client names only Unknown, -1).
    /// </summary>
    public static class FormCardGroupResult
    {
        public const int OK = 0;
    }

    /// <summary>
    /// "result" of contact/invite.
    /// </summary>
    public static class InviteResult
    {
        public const int Success = 0;
        public const int InviterTooManyFriend = 1;
        public const int InviteeTooManyFriend = 2;
        public const int IsFriend = 5;
        public const int Failed = 6;
    }

    /// <summary>
    /// "result" of contact/reply (ReplyInvitationResult.OK is 0).
    /// </summary>
    public static class ReplyResult
    {
        public const int OK = 0;
        public const int Failed = 1;
    }

    /// <summary>
    /// ContactInfo "ContactType" and ContactPack "TypeID".
    /// </summary>
    public static class ContactType
    {
        public const int Friend = 0;
        public const int Stranger = 2;
        public const int Inviter = 3;
    }

    /// <summary>
    /// "result" of promo/redeemReward (PromoCodeRedeemKind).
    /// </summary>
    public static class PromoCodeRedeemResult
    {
        public const int OK = 0;
        public const int Unknown = 1;
        public const int Expired = 2;
        public const int Redeemed = 4;
    }

    /// <summary>
    /// "result" of promo/getPromoReward (GetPromoReward.eActivityReward).
    /// </summary>
    public static class PromoRewardResult
    {
        public const int Succeed = 0;
        public const int Already = 1;
        public const int NoActivity = 3;
    }

    /// <summary>
    /// Values of the client's tables the server compares with.
    /// </summary>
    public static class TableValues
    {
        /// <summary>
        /// CardData "Type" of a general card (CardType.General): feeding it takes FedGeneralExp.
        /// </summary>
        public const int CardTypeGeneral = 0;

        /// <summary>
        /// Activity "Type" (ActivityType) of the activities the server applies: a cheaper stamina
        /// cost, a level group open for a while, a level group bought with silver.
        /// </summary>
        public const int ActivityLevelStaminaCost = 3;
        public const int ActivityLevelGroup = 5;
        public const int ActivityPurchase = 6;

        /// <summary>
        /// Activity "Type" of the card activities, each a factor in hundredths on the feed's exp,
        /// the feed's fee, the rank-up's fee and the sale's price.
        /// </summary>
        public const int ActivityCardExp = 7;
        public const int ActivityCardFeedFee = 8;
        public const int ActivityCardRankupFee = 9;
        public const int ActivityCardSalePrice = 10;

        /// <summary>
        /// Skill "Type" of a reiki skill (SkillLvInfo.SkillType.Reiki, CalculateAttr.cs).
        /// </summary>
        public const int SkillTypeReiki = 4;
    }
}
