/*
 * Battle-result state that hands reward-card playback to the page it was built with; only entry
 * and EndState do any work.
 */
using UnityEngine;

public class DisplayRewardCardsState : BattleResultState
{
	private BattleResultPage brPage;

	public DisplayRewardCardsState(BattleResultPage page)
	{
		brPage = page;
	}	
	
	public void ShowStartBattleResult(){}
	public void ShowLevelInfo() {}
	public void ShowRewardInfo() {}
	public void ShowLVUpInfo() {}
	public void ShowRewardIcon(){}
	public void ShowConfirmButton(){}
	public void DisplayNext(){}
	/// <summary>
	/// Nothing here sets a next state; EndState only forwards to the page's
	/// SpeedUpSingleRewardCard.
	/// </summary>
	public void EndState()
	{
		brPage.SpeedUpSingleRewardCard();
	}
	
	public void EnterStateWork()
	{
		brPage.StartPlayRewardCardList();
	}
}
