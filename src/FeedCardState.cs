using System.Collections.Generic;

using Game;

/// <summary>
/// A state of the feed page: what its buttons show and do while no card is chosen, a card is
/// chosen, feed cards are chosen, the silver is short, or the feed is on its way. The page passes
/// its button clicks to the current state.
/// </summary>
public abstract class FeedCardState
{
    protected FeedCardPage page;

    protected FeedCardState(FeedCardPage page)
    {
        this.page = page;
    }

    /// <summary>
    /// Sets the page up for the state; runs each time the state becomes current.
    /// </summary>
    public abstract void EnterStateWork();

    /// <summary>
    /// The card to feed was clicked.
    /// </summary>
    public virtual void AddIncressCard()
    {
    }

    /// <summary>
    /// A feed card slot was clicked.
    /// </summary>
    public virtual void AddFeedCard()
    {
    }

    /// <summary>
    /// The start button was clicked, or a gold feed was confirmed.
    /// </summary>
    public virtual void StartFeedCard()
    {
    }

    protected List<Card> FeedCards
    {
        get { return page.FeedCards != null ? page.FeedCards : new List<Card>(); }
    }

    /// <summary>
    /// Shows the chosen cards and turns every button on or off.
    /// </summary>
    protected void ShowCards(bool enableButtons)
    {
        page.UpdateIncressCardData(page.IncressCard);
        page.UpdateFeedCardsDate(page.IncressCard, FeedCards);
        page.EnableIncressCardProperty(page.IncressCard != null);
        page.EnabelSelectRemaineLabel(page.IncressCard == null);
        page.EnableIncressCardBtn(enableButtons);
        page.EnableFeedCardBtns(enableButtons);
        page.EnableAddFeedCardBtns(enableButtons);
        page.EnableStartFeedBtns(enableButtons);
    }
}

/// <summary>
/// No card to feed yet: only the card button works, to choose one.
/// </summary>
public class NoIncressCard : FeedCardState
{
    public NoIncressCard(FeedCardPage page) : base(page)
    {
    }

    public override void EnterStateWork()
    {
        ShowCards(false);
        page.EnableIncressCardBtn(true);
        page.EnableWarningMoneyColor(false);
    }

    public override void AddIncressCard()
    {
        page.IncressCardSelect();
    }
}

/// <summary>
/// A card to feed and no feed cards: the slots choose feed cards, and starting tells the player to
/// choose some first.
/// </summary>
public class HasIncressCard : FeedCardState
{
    public HasIncressCard(FeedCardPage page) : base(page)
    {
    }

    public override void EnterStateWork()
    {
        ShowCards(true);
        page.EnableWarningMoneyColor(false);
    }

    public override void AddIncressCard()
    {
        page.IncressCardSelect();
    }

    public override void AddFeedCard()
    {
        page.FeedCardSelect();
    }

    public override void StartFeedCard()
    {
        page.ShowNoFeedCardsBox();
    }
}

/// <summary>
/// A card and its feed cards, and the silver to pay: the bars show the experience the feed will
/// give, and starting feeds. Short of silver, the page goes on to NotEnoughMoney.
/// </summary>
public class HasFeedCard : FeedCardState
{
    public HasFeedCard(FeedCardPage page) : base(page)
    {
    }

    public override void EnterStateWork()
    {
        ShowCards(true);
        page.SetupExtraExpBarValue();
        page.SetupExtraSkillExpBarValue();
        page.EnableWarningMoneyColor(false);
        if (!page.IsPlayerMoneyEnough())
        {
            page.SetCurrentState(page.NotEnoughMoneyState);
        }
    }

    public override void AddIncressCard()
    {
        page.IncressCardSelect();
    }

    public override void AddFeedCard()
    {
        page.FeedCardSelect();
    }

    public override void StartFeedCard()
    {
        if (page.IsGoldFeed || page.IsPlayerMoneyEnough())
        {
            page.SetCurrentState(page.FeedCardState);
        }
        else
        {
            page.SetCurrentState(page.NotEnoughMoneyState);
        }
    }
}

/// <summary>
/// Feed cards chosen but too little silver: the fee shows in the warning colour, and starting
/// offers the store, unless the feed is paid in gold.
/// </summary>
public class NotEnoughMoney : FeedCardState
{
    public NotEnoughMoney(FeedCardPage page) : base(page)
    {
    }

    public override void EnterStateWork()
    {
        ShowCards(true);
        page.SetupExtraExpBarValue();
        page.SetupExtraSkillExpBarValue();
        page.EnableWarningMoneyColor(true);
    }

    public override void AddIncressCard()
    {
        page.IncressCardSelect();
    }

    public override void AddFeedCard()
    {
        page.FeedCardSelect();
    }

    public override void StartFeedCard()
    {
        if (page.IsGoldFeed)
        {
            page.SetCurrentState(page.FeedCardState);
        }
        else
        {
            page.ShowMoneyNotEnoughMsgBox();
        }
    }
}

/// <summary>
/// The feed is sent: every button is off until the page leaves.
/// </summary>
public class FeedCard : FeedCardState
{
    public FeedCard(FeedCardPage page) : base(page)
    {
    }

    public override void EnterStateWork()
    {
        page.EnableIncressCardBtn(false);
        page.EnableFeedCardBtns(false);
        page.EnableAddFeedCardBtns(false);
        page.EnableStartFeedBtns(false);
        page.StartFeed();
    }
}
