/// <summary>
/// What a mail, gift or reward carries (Mail.Attachment.m_Type, the "attachmenttype" and
/// "AttachmentType" numbers of the server). The values are indexes too: SystemMailInfo keeps one
/// text per kind from Card on, and ArenaRankRewardPageItem its texts from None on.
/// </summary>
public enum AttachmentKind
{
    None = 0,
    Card = 1,
    SilverCoin = 2,
    GoldCoin = 3,
    FriendshipValue = 4,
    HonorValue = 5,
    SpiritPower = 6,
}
