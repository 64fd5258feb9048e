/*
 * Per-step states for BattleResultPage. Each holds the page and implements BattleResultState, with
 * most interface methods left empty. DisplayNext chains the start state to level info and then to
 * reward info. The reward state moves on through ShowRewardIcon instead, and it runs the level-up
 * state's EnterStateWork without making that state current. EnterStateWork turns on the page
 * sections for its step, and EndState calls the page's matching finish method.
 */
using UnityEngine;

public class StartBattleResultState : BattleResultState
{
    private BattleResultPage brPage;

    public StartBattleResultState(BattleResultPage page)
    {
        this.brPage = page;
    }

    public void ShowStartBattleResult()
    {
    }

    public void ShowLevelInfo()
    {
    }

    public void ShowRewardInfo()
    {
    }

    public void ShowLVUpInfo()
    {
    }

    public void ShowRewardIcon()
    {
    }

    public void ShowConfirmButton()
    {
    }

    public void DisplayNext()
    {
        this.brPage.CurrentState = this.brPage.LevelInfoState;
    }

    public void EndState()
    {
    }

    /// <summary>
    /// Hides every screen section, then shows only the title.
    /// </summary>
    public void EnterStateWork()
    {
        this.brPage.EnableAllScreen(false);
        this.brPage.EnablesCTitle(true);
    }
}

public class DisplayLevelInfoState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayLevelInfoState(BattleResultPage page)
    {
        this.brPage = page;
    }

    public void ShowStartBattleResult()
    {
    }

    public void ShowLevelInfo()
    {
    }

    public void ShowRewardInfo()
    {
    }

    public void ShowLVUpInfo()
    {
    }

    public void ShowRewardIcon()
    {
    }

    public void ShowConfirmButton()
    {
    }

    public void DisplayNext()
    {
        this.brPage.CurrentState = this.brPage.RewardInfoState;
    }

    public void EndState()
    {
        this.brPage.EndLevelGroupClear();
    }

    public void EnterStateWork()
    {
        this.brPage.EnablesCLevelTitle(true);
        this.brPage.ShowLevelName();
    }
}

public class DisplayRewardInfoState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayRewardInfoState(BattleResultPage page)
    {
        this.brPage = page;
    }

    public void ShowStartBattleResult()
    {
    }

    public void ShowLevelInfo()
    {
    }

    public void ShowRewardInfo()
    {
    }

    /// <summary>
    /// Runs the level-up work directly, leaving this reward state as CurrentState.
    /// </summary>
    public void ShowLVUpInfo()
    {
        this.brPage.LvUpInfoState.EnterStateWork();
    }

    public void ShowRewardIcon()
    {
        this.brPage.CurrentState = this.brPage.RewardIconState;
    }

    public void ShowConfirmButton()
    {
    }

    public void DisplayNext()
    {
    }

    public void EndState()
    {
        this.brPage.EndCountingProcess();
    }

    /// <summary>
    /// Shows the reward section and starts the reward counting; EndState later calls
    /// EndCountingProcess.
    /// </summary>
    public void EnterStateWork()
    {
        this.brPage.EnablesCRewardInfo(true);
        this.brPage.StartRewardCounting();
    }
}

public class DisplayLVUpInfoState : BattleResultState
{
    private BattleResultPage brPage;

    public DisplayLVUpInfoState(BattleResultPage page)
    {
        this.brPage = page;
    }

    public void ShowStartBattleResult()
    {
    }

    public void ShowLevelInfo()
    {
    }

    public void ShowRewardInfo()
    {
    }

    public void ShowLVUpInfo()
    {
    }

    public void ShowRewardIcon()
    {
    }

    public void ShowConfirmButton()
    {
    }

    public void DisplayNext()
    {
    }

    public void EndState()
    {
        this.brPage.EndLvUpInfo();
    }

    /// <summary>
    /// Starts the page's level-up effect loading; EndState calls EndLvUpInfo.
    /// </summary>
    public void EnterStateWork()
    {
        this.brPage.StartLVUpSFXLoading();
    }
}
