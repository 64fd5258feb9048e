/// <summary>
/// Keys of the local string table (Table/UIContentLocal) read through
/// CommonData.TranslatedLocalString.
/// </summary>
public enum TranslatedLocal
{
	LoadingBoxLinkLabel = 11,
	LoadingBoxInfoLabel = 12,
}
