/// <summary>
/// Pages pushed by id; a value's name is the page's push name.
/// </summary>
public enum PageID
{
	CardInfoExPage,
}
