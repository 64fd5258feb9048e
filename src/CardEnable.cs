/// <summary>
/// Whether a card button can be chosen: Disable grays it out and its clicks are ignored.
/// </summary>
public enum CardEnable
{
	Normal,
	Disable,
}
