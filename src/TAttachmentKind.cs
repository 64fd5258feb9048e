/// <summary>
/// Names of attachment kinds under which the prepaid gift page compares
/// PrepaidReward.attchmentKind. An attachment of kind None is no valid reward (the arena reward
/// item warns about it), so Invalid is AttachmentKind.None.
/// </summary>
public static class TAttachmentKind
{
    public const AttachmentKind Invalid = AttachmentKind.None;
}
