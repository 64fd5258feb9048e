/// <summary>
/// Card list orders. The values index the sort names (strings 5000041 to 5000050) and are kept in
/// PlayerPrefs "CardSort", so their order is fixed; LV has no entry in the sort list.
/// </summary>
public enum SortType
{
	HP,
	SP,
	STR,
	INT,
	LeadingValue,
	Camp,
	General,
	Equipment,
	Rank,
	GotTime,
	LV,
}
