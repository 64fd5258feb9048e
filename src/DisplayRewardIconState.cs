/*
 * Battle-result state that, on entry, turns on the reward grid, asks the page to display the
 * reward icons, then points the page's CurrentState at RewardCardState.
 */
using UnityEngine;

public class DisplayRewardIconState : BattleResultState
{
	private BattleResultPage brPage;	

	public DisplayRewardIconState(BattleResultPage page)
	{
		brPage = page;
	}	

	public void ShowStartBattleResult(){}
	public void ShowLevelInfo() {}
	public void ShowRewardInfo() {}
	public void ShowLVUpInfo() {}
	public void ShowRewardIcon(){}
	public void ShowConfirmButton(){}
	
	public void DisplayNext()
	{
		brPage.CurrentState = brPage.RewardCardState;
	}
	
	public void EndState(){}
	public void EnterStateWork()
	{
		brPage.EnablesCRewardGrid(true);
		brPage.DisplayRewardIcons();
		// Called last, so the grid and icons are handled before the page switches states.
		DisplayNext();
	}
}
