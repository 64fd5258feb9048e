namespace Game
{
    /// <summary>
    /// Whether a level (group) may be entered; worked out locally (PlayerData.EnterLevelCheck), and
    /// OK on a level/enterLevel reply that carries the instance.
    /// </summary>
    public enum EnterLevelResult
    {
        OK = 0,
        Valid = OK,
        UnknownFault,
        LevelNotOpened,
        LevelsAreNotAllCompeted,
        LvNotReady,
    }

    /// <summary>
    /// Outcome of leaving a level, from the reply's "result" flag.
    /// </summary>
    public enum LeaveLevelResult
    {
        OK = 0,
        Unknown,
        Invalid,
    }

    /// <summary>
    /// "result" of player/getStaminaPackage; a reply without it reads as 2 (Error).
    /// </summary>
    public enum StaminaPackageResult
    {
        Success = 0,
        MaxValue = 1,
        Error = 2,
    }

    /// <summary>
    /// "result" of store/purchaseProduct.
    /// </summary>
    public enum PurchaseProductResult
    {
        OK = 0,
        Success = OK,
        Succeed = OK,
        /// <summary> The same purchase (type and timestamp) was made before: counts as done. </summary>
        Duplicated = 1,
        MaxCapacity = 2,
        NotEnoughtCoin = 3,
        Error = 4,
    }

    /// <summary>
    /// "result" of store/purchaseMoney.
    /// </summary>
    public enum PurchaseMoneyResult
    {
        OK = 0,
        MaxCapacity = 1,
        NotEnoughtCoin = 2,
        Error = 3,
    }

    public enum CardRankupResult
    {
    }

    /// <summary>
    /// "result" of player/formCardGroup; Unknown when the reply has none.
    /// </summary>
    public enum FormCardGroupResult
    {
        Unknown = -1,
    }

    /// <summary>
    /// "result" of contact/invite.
    /// </summary>
    public enum InviteResult
    {
        Success = 0,
        InviterTooManyFriend = 1,
        InviteeTooManyFriend = 2,
        InviterTooManyInvitation = 3,
        InviteeTooManyInvitation = 4,
        IsFriend = 5,
        Failed = 6,
    }

    /// <summary>
    /// "result" of contact/reply.
    /// </summary>
    public enum ReplyResult
    {
        OK = 0,
        Failed = 1,
    }

    /// <summary>
    /// The contact/reply results under the name the message handler uses.
    /// </summary>
    public static class ReplyInvitationResult
    {
        public const ReplyResult OK = ReplyResult.OK;
    }

    /// <summary>
    /// "result" of mail/attachment.
    /// </summary>
    public enum AttachmentResult
    {
        GotSuccess = 0,
        OtherFault = 1,
    }
}
