/*
 * Shows the current level group's levels as a paged grid of six items and lets the player pick one
 * to play. Show builds the panel and its contents (title bar, scroll panel, arrows, animations and
 * stamina timer), then moves to the stored page. A click compares stamina with the level's cost
 * and either offers to buy stamina with gold or plays the leave clip and pushes the friend-select
 * page 0.25 s later. Pushing another page destroys only the contents and keeps the panel and page
 * index, so a return rebuilds on the same page. Hide drops everything and resets the page to 0.
 */
using GLib;
using Game;
using UnityEngine;
using App = Game.GameApp;
using UI = MainUIGeneral;
using System;
using System.Collections.Generic;

/// <summary>
/// The battle round page displays selectable levels. When the user clicked on
/// a BattlePageItem, call Main.CurrentLevel to initialize the staging page.
/// </summary>
public class BattleRoundPage :
    UIPageManager.UIPage,
    FriendSelectPage.FriendSelectPageCaller
{
    // --------------------------------------------------------------------------------
    // Public instance fields.
    // --------------------------------------------------------------------------------
    public AnimationClip[] battlePageContentsAni = null;
    /// <summary>
    /// Resources path of the prefab for one level item, loaded in SetupItems.
    /// </summary>
    public string itemPrefab = "UILocal/Prefabs/BattlePageItem";



    // --------------------------------------------------------------------------------
    // Protected or private instance fields.
    // --------------------------------------------------------------------------------
    // Main UI elements. -----------------------------------------------------
    private GameObject panel = null;
    /// <summary>
    /// Child of panel that holds every widget. It is destroyed and rebuilt around each pushed page
    /// while panel survives, and SetupUIWidgets treats a non-null value as already built.
    /// </summary>
    private GameObject contents = null;
    private UIPageManager manager = null;
    /// <summary>
    /// Grid offsets used by LayoutItems: the columns sit at x = ±210 and the rows at y = 105, 0 and
    /// -105 before itemYShift is added.
    /// </summary>
    private Vector2 itemUnit = new Vector2(210.0f, 105.0f);
    /// <summary>
    /// Moves both the grid and the arrow row down by 15 units.
    /// </summary>
    private float itemYShift = -15.0f;
    private GameObject leftArrow = null;
    private GameObject rightArrow = null;
    private TouchScrollPanel battleItemPanel = null;
    /// <summary>
    /// Counts down to the next stamina regeneration; Update rebuilds the current page when it
    /// elapses.
    /// </summary>
    private GameTimer gameTimer = null;
    /// <summary>
    /// Index of the shown page, kept in step with the scroll panel. It survives FakeHiding, is
    /// reset by CleanUp, and is read from PlayerPrefs when the panel is first built.
    /// </summary>
    private int page = 0;


    // --------------------------------------------------------------------------------
    // Properties
    // --------------------------------------------------------------------------------
    public override string Name
    {
        // Also the prefix of the PlayerPrefs key, giving "BattleRoundPage_page".
        get { return "BattleRoundPage"; }
    }

    public override void Show( UIPageManager.UIPage p )
    {
        // SetupUIWidgets must run first, because EnterPage writes to the scroll panel it creates.
        SetupUIWidgets( p.PagePanel.gameObject );

        this.EnterPage( this.page );
    }

    public override void Hide()
    {
        // Destroying the panel also removes the contents under it, and CleanUp then drops every
        // widget reference and resets the page index.
        UnityEngine.Object.DestroyImmediate( this.panel );
        this.CleanUp();
    }

    public override UIPanel PagePanel
    {
        get { return this.panel.GetComponent<UIPanel>(); }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public FriendSelectPage.Type PageToShow
    {
        // Part of the FriendSelectPageCaller interface; this page always reports the
        // battle-selection type.
        get { return FriendSelectPage.Type.BattleSelect; }
    }

    // --------------------------------------------------------------------------------
    // Public methods
    // --------------------------------------------------------------------------------

    /// <summary>
    /// Perform important actions based on stamina requirements and gold 
    /// purchase and entering into stage enderring.
    /// </summary>
    /// <param name="src">Source game object.</param>
    public void OnBtnClicked( GameObject src )
    {
        // src is the button, a direct child of the BattlePageItem filled in MakeItem, so its
        // parent holds the level. The level becomes Main's current level even when a check below
        // stops the flow.
        Main.Instance.CurrentLevel = src.transform.parent.GetComponent<BattlePageItem>().Level;

        // If the max stamina is less than the stamina cost.
        if ( GameApp.Instance.SelfData.MaxStamina < Main.Instance.CurrentLevel.StaminaCost )
        {
            // Even full stamina cannot pay for this level, so only an information box with one
            // button appears and nothing can be bought.
            UIMessageBox.Show(
                this.PagePanel,
                CommonData.Instance.TranslatedString( 5000031 ),
                MainUIGeneral.FormatString( 5000316 ),
                CommonData.Instance.TranslatedString( 5000014 )
            );

            return;
        }

        // If the stamina is insufficient.
        if ( GameApp.Instance.SelfData.StaminaTotal < Main.Instance.CurrentLevel.StaminaCost )
        {
            // The dialog shows the stamina price and the larger of the maximum stamina and the
            // recovery lower bound; for example, a maximum of 40 with a lower bound of 50 shows
            // 50.
            int maxStamina = GameApp.Instance.SelfData.MaxStamina;
            int staminaLowerLimit = CommonData.Instance.StaminaRecoveryLowerBound();
            int stamina = maxStamina > staminaLowerLimit ? maxStamina : staminaLowerLimit;

            // Confirming runs UseGold, which pays for stamina with gold coins.
            UIMessageBox.Show(
                this.PagePanel,
                CommonData.Instance.TranslatedString( 5000038 ),
                string.Format( MainUIGeneral.FormatString( 5000039 ), CommonData.Instance.StaminaPrice(), stamina ),
                CommonData.Instance.TranslatedString( 5000014 ),
                this.UseGold,
                CommonData.Instance.TranslatedString( 5000023 )
            );

            return;
        }

        // Leaving is deferred: the leave clip plays and OnLeaveCompleted is invoked by name 0.25 s
        // later, so that method must keep its name.
        this.PlayAnimation( "leave" );
        this.Invoke( "OnLeaveCompleted", 0.25f );
    }

    public void UseGold()
    {
        // Gold price of one stamina purchase, the same value shown in the prompt from
        // OnBtnClicked.
        int price = CommonData.Instance.StaminaPrice();

        // insufficient gold coin.
        if ( GameApp.Instance.SelfData.GoldCoin < price )
        {
            // Without enough gold the player is offered BuyGoldCoin, which leaves for the coin
            // store.
            UIMessageBox.Show(
                this.PagePanel, 
                CommonData.Instance.TranslatedString( 5000038 ),
                CommonData.Instance.TranslatedString( 5000624 ),
                CommonData.Instance.TranslatedString( 5001112 ),
                this.BuyGoldCoin,
                CommonData.Instance.TranslatedString( 5000023 )
            );

            return;
        }

        // The listener is set before the request so the purchase reply reaches StaminaPurchased;
        // it replaces any handler set earlier.
        GameApp.Instance.MsgHandler.Listener.OnPurchaseProduct = 
            new MsgListener.Callback( this.StaminaPurchased );
        // The purchase request carries the current timestamp.
        GameApp.Instance.MsgHandler.PurchaseProduct(
            ProductType.RecoverStamina, 
            GUtTime.TimeStamp
        );
    }
    
    public void BuyGoldCoin()
    {
        // Same deferred leave as OnBtnClicked, ending in OnLeaveCompleted3.
        this.PlayAnimation( "leave" );
        this.Invoke( "OnLeaveCompleted3", 0.25f );
    }

    public void StaminaPurchased( WebMsg msg )
    {
        // The reply is cast to the purchase message so the price paid can be read.
        Game.PurchaseProductMsg pmsg = msg as Game.PurchaseProductMsg;

        // Reports the price to analytics as a stamina-recovery event.
        ValuePotion.Instance.TrackEvent(
            "recover_stamina",
            pmsg.m_Price
        );

        // Pushes a local notification of the stamina type.
        LocalNotificationManager.PushNotificationByType( LocalNotificationManager.NotificationType.Statmina );

        UIMessageBox.Show(
            this.PagePanel,
            CommonData.Instance.TranslatedString( 5000038 ),
            CommonData.Instance.TranslatedString( 5000622 ),
            CommonData.Instance.TranslatedString( 5000014 )
        );

        // Refreshes the shown user data, then re-enters the stored page so the item panel stays on
        // it.
        Main.Instance.RefreshUserInfo();
        this.EnterPage( this.page );
    }

    public void OnLeaveCompleted()
    {
        // Only the contents are destroyed; the panel and page index remain, so a return from the
        // friend-select page rebuilds on the same page.
        this.FakeHiding();
        this.manager.PushPage( "FriendSelectPage" );
    }

    public void OnBackClicked( bool left )
    {
        GameAudioManager.PlaySound( MainUIGeneral.SoundCancel );
        this.PlayAnimation( "leave" );
        // OnLeaveCompleted2 pops this page 0.25 s later, once the leave clip has had time to play.
        this.Invoke( "OnLeaveCompleted2", 0.25f );
    }
    
    public void OnLeaveCompleted2()
    {
        this.manager.PopPage();
    }
    
    public void OnLeaveCompleted3()
    {
        // Same as OnLeaveCompleted, but pushes the coin store page.
        this.FakeHiding();
        this.manager.PushPage( "StoreCoinSelectPage" );
    }

    // --------------------------------------------------------------------------------
    // Private methods
    // --------------------------------------------------------------------------------
    private PlayerData playerData { get { return GameApp.Instance.SelfData; } }
    private LevelGroup levelGroup { get { return Main.Instance.CurrentLevelGroup; } }
    /// <summary>
    /// Builds the list of levels to show. When the player's data links this group to an activity,
    /// the activity's second parameter is the daily pass limit. With a limit of 3, a level passed 3
    /// times is left out and a level passed twice stays. A limit of 0 shows every level, as does a
    /// group with no activity.
    /// </summary>
    private Level[] levelData
    {
        get
        {
            List<Level> result = new List<Level>();
            
            Activity activity = null;
            if ( GameApp.Instance.SelfData.GetActivityLevelGroup ( levelGroup.Info.m_ID, ref activity ) )
            {
                // 活动中每天次数
                int passTimes = activity.Info.m_Parameters[1];

                if ( passTimes != 0 )
                {
                    foreach ( Level lvl in levelGroup.LevelList )
                    {
                        int recordTimes = GameApp.Instance.SelfData.GetActivityRecordPassTimes ( activity.Info.m_ID, lvl.Info.m_ID );
                        if ( recordTimes < passTimes )
                        {
                            // 不满足条件添加
                            result.Add ( lvl );
                        }
                    }
                }
                else
                {
                    result.AddRange ( levelGroup.LevelList );
                }
            }
            else
            {
                result.AddRange ( levelGroup.LevelList );
            }
            
            return result.ToArray ();
        }
    }


    /// <summary>
    /// Unity calls this every frame. Once the regeneration timer has elapsed while the contents
    /// exist, the scroll panel's current page is re-entered and a new timer starts.
    /// </summary>
    private void Update()
    {
        if ( this.gameTimer != null && this.gameTimer.Elapsed && this.contents != null )
        {
            this.EnterPage( this.battleItemPanel.Page );
            this.SetupTimer();
        }
    }

    private void SetupUIWidgets(GameObject parent)
    {
        // The contents are already built (for example, Show was called twice without a leave), so
        // nothing is duplicated.
        if ( this.contents != null )
        {
            return;
        }

        // The panel is created only on the first show, and LoadPrefs then restores the saved page;
        // a return after FakeHiding keeps the in-memory page instead.
        if ( this.panel == null )
        {
            this.panel = NGUITools.AddChild( parent );
            this.panel.name = "BattleRoundPagePanel";
            this.panel.transform.localPosition = new Vector3( 0.0f, 0.0f, -0.1f );
            this.panel.AddComponent<UIPanel>();
            this.LoadPrefs();
        }

        this.contents = NGUITools.AddChild( this.panel );
        this.contents.name = "BattleRoundPagePanelContents";
        this.contents.transform.localPosition = new Vector3();

        // Order matters: PlayAnimation needs the scroll panel from SetupItems and the clips from
        // SetupAnimations.
        this.SetupAniTop();
        this.SetupItems();
        this.SetupArrow();
        this.SetupAnimations();
        this.SetupTimer();
        this.PlayAnimation( "enter" );
    }

    private void PlayAnimation( string clipName )
    {
        this.battleItemPanel.ExtractItems();
        this.contents.animation.Play( clipName );
    }

    private void SetupAniTop()
    {
        // Shows the group's name with a back button wired to OnBackClicked.
        UIGeneralTopTitle title = UIGeneralTopTitle.ShowTopTitle(
            this.contents,
            this.levelGroup.Info.Name,
            CommonData.Instance.TranslatedString( 5000011 ),
            this.OnBackClicked
        );

        title.gameObject.name = "Ani_Top";
    }

    private void SetupItems()
    {
        TouchScrollPanel.Properties properties = new TouchScrollPanel.Properties();
        properties.itemPrefab = Resources.Load( this.itemPrefab ) as GameObject;
        properties.pageDistance = 1024.0f;
        // Data is read from levelData once, so the activity filter reflects the moment the
        // contents were built and is refreshed only when they are rebuilt.
        properties.Data = this.levelData;
        properties.layoutCallback = this.LayoutItems;
        properties.makeItemCallback = this.MakeItem;
        // Six items per page, matching the six slots set by LayoutItems.
        properties.itemsPerPage = 6;
        properties.btnClickedCallback = this.OnBtnClicked;
        properties.scrollPageChanged = this.OnPageChanged;
        properties.pageIdxLabelPrefab = Resources.Load( "UILocal/Prefabs/SimpleLabel" ) as GameObject;
        properties.pageIdxPosition = new Vector3( 0.0f, -196.0f, -1.0f );
        // The scroll panel is created under contents, so FakeHiding destroys it as well.
        this.battleItemPanel = TouchScrollPanel.CreatePanel( this.contents, Resources.Load( "UILocal/Prefabs/SimpleScrollPanel" ) as GameObject, properties );
    }

    /// <summary>
    /// Places a page's six items in two columns of three. Items 0 to 2 go left at x = -210 and
    /// items 3 to 5 go right at x = 210. An i % 3 of 0, 1 or 2 gives y = 105, 0 or -105, and each y
    /// is then shifted by -15, so item 0 lands at (-210, 90) and item 5 at (210, -120). aniItems
    /// must hold at least six items.
    /// </summary>
    private void LayoutItems(GameObject[] aniItems)
    {
        // Assume its a 3 * 2 grid.
        for ( int i = 0; i < 6; i++ )
        {
            Vector3 pos = new Vector3();
            pos.x = i / 3 == 0 ? -this.itemUnit.x : this.itemUnit.x;

            if ( i % 3 == 0 )
            {
                pos.y = this.itemUnit.y;
            }
            else if ( i % 3 == 2 )
            {
                pos.y = -this.itemUnit.y;
            }

            pos.y += this.itemYShift;
            aniItems[i].transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Binds a level to an item. The button message, sound and double-click guard are added only
    /// when the button has no UIButtonMessage yet, so an item that already has one is not wired
    /// twice. Clicks go to the scroll panel's object under the method name callbackAdapter.
    /// </summary>
    private void MakeItem(GameObject aniItem, object data, string callbackAdapter)
    {
        BattlePageItem item = aniItem.GetComponent<BattlePageItem>();
        item.Level = data as Level;

        if (item.button.GetComponent<UIButtonMessage>() == null)
        {
            UI.AddUIButtonMessage(item.button.gameObject, this.battleItemPanel.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            UI.AddUIButtonSoundPlayer(item.button.gameObject, UI.SoundAgree);
            UI.AddDoubleClickPreventer( item.button.gameObject );
        }
    }

    private void SetupArrow()
    {
        GameObject arrows = NGUITools.AddChild(
            this.contents,
            Resources.Load( "UILocal/Prefabs/Ani_Arrow" ) as GameObject
        );

        arrows.name = "Ani_Arrow";

        // The prefab must contain children named LButton and RButton; their buttons call
        // EnterPreviousPage and EnterNextPage on this page by name.
        this.leftArrow = arrows.transform.FindChild("LButton").gameObject;
        UI.AddCourseButton( this.leftArrow, "battleroundpageswitch", "prev" );
        UI.AddUIButtonMessage(this.leftArrow, this.gameObject, "EnterPreviousPage", UIButtonMessage.Trigger.OnClick);
        UI.AddUIButtonSoundPlayer(this.leftArrow, UI.SoundAgree);
        UI.AddDoubleClickPreventer( this.leftArrow );

        this.rightArrow = arrows.transform.FindChild("RButton").gameObject;
        UI.AddCourseButton( this.rightArrow, "battleroundpageswitch", "next" );
        UI.AddUIButtonMessage(this.rightArrow, this.gameObject, "EnterNextPage", UIButtonMessage.Trigger.OnClick);
        UI.AddUIButtonSoundPlayer(this.rightArrow, UI.SoundAgree);
        UI.AddDoubleClickPreventer( this.rightArrow );
        
        // The arrows share the grid's 15-unit downward shift.
        arrows.transform.localPosition = new Vector3(0.0f, this.itemYShift, -1.0f);
    }

    private void SetupAnimations()
    {
        // Clips are added only once per contents object; battlePageContentsAni must hold the enter
        // clip at index 0 and the leave clip at index 1.
        if ( this.contents.animation == null )
        {
            this.contents.AddComponent<Animation>();
            this.contents.animation.AddClip( this.battlePageContentsAni[0], "enter" );
            this.contents.animation.AddClip( this.battlePageContentsAni[1], "leave" );
        }
    }

    private void SetupTimer()
    {
        int seconds = GameApp.Instance.SelfData.StaminaRegenSeconds;

        if ( seconds > 0 )
        {
            // Add arbitrary seconds. This prevents timer from sending successive signals.
            seconds += 1;
            // For example, 30 remaining seconds become a 31-second timer. When no regeneration is
            // pending, no new timer is made.
            this.gameTimer = new GameTimer( seconds );
        }
    }

    /// <summary>
    /// The left arrow's button message calls this by name.
    /// </summary>
    public void EnterPreviousPage()
    {
        this.battleItemPanel.PrevPage();
        this.UpdateArrows();
    }

    public void EnterNextPage()
    {
        this.battleItemPanel.NextPage();
        this.UpdateArrows();
    }

    /// <summary>
    /// Keeps the field and the scroll panel on the same page; the scroll panel must already exist.
    /// </summary>
    private void EnterPage(int to) 
    {
        this.page = to;
        this.battleItemPanel.Page = to;
    }

    /// <summary>
    /// Callback set in SetupItems for page changes, so the field and arrows follow the scroll
    /// panel.
    /// </summary>
    private void OnPageChanged(TouchScrollPanel src)
    {
        this.page = this.battleItemPanel.Page;
        this.UpdateArrows();
    }

    private void UpdateArrows()
    {
        List<Level> levels = this.levelGroup.LevelList;
        // Index of the last page, taken from the group's full level list: 12 levels give 12 / 6 -
        // 1 = 1, 13 give 2, and an empty list gives -1, which hides the right arrow.
        int pages = levels.Count / 6 + (levels.Count % 6 == 0 ? -1 : 0);

        if (this.page == 0)
        {
            this.leftArrow.SetActive(false);
        }
        else
        {
            this.leftArrow.SetActive(true);
        }

        if (this.page >= pages)
        {
            this.rightArrow.SetActive(false);
        }
        else
        {
            this.rightArrow.SetActive(true);
        }
    }

    private void FakeHiding()
    {
        // Removes the widgets but keeps the panel and page so the page can be rebuilt on return.
        UnityEngine.Object.DestroyImmediate( this.contents );
        this.CleanPart();
    }

    /// <summary>
    /// Drops references to objects under contents, which are gone once contents is destroyed.
    /// </summary>
    private void CleanPart()
    {
        this.contents = null;
        this.leftArrow = null;
        this.rightArrow = null;
        this.battleItemPanel = null;
    }
    
    /// <summary>
    /// Full reset used by Hide and OnDestroy; the next Show creates a new panel and reloads the
    /// saved page.
    /// </summary>
    private void CleanUp()
    {
        this.CleanPart();
        this.panel = null;
        this.page = 0;
    }

    private void OnDestroy()
    {
        this.CleanUp();
        MRelease.ClearAllObjectPoint( this );
    }

    private void SavePrefs()
    {
        // Writes the page index under the same key LoadPrefs reads.
        PlayerPrefs.SetInt( this.Name + "_page", this.page );
    }
    
    private void LoadPrefs()
    {
        this.page = PlayerPrefs.GetInt( this.Name + "_page", 0 );
    }
}
