/*
 * Battle-result state whose only work happens on entry, where it passes true to the page's
 * EnablesCConfirmBtn; every other state callback here does nothing.
 */
using UnityEngine;

public class DisplayConfirmButtonState : BattleResultState {

	private BattleResultPage brPage;
	public DisplayConfirmButtonState(BattleResultPage page)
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
	public void EndState(){}
	
	public void EnterStateWork()
	{
		brPage.EnablesCConfirmBtn(true);
	}
}
