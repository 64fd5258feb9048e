/// <summary>
/// A step of the battle result page. The page enters a state when it becomes current, and the
/// state moves the page on to the next one.
/// </summary>
public interface BattleResultState
{
	void EnterStateWork();
	void DisplayNext();
	void EndState();
	void ShowLVUpInfo();
	void ShowRewardIcon();
}
