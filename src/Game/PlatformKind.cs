namespace Game
{
    /// <summary>
    /// The platform a build is made for, read by name from the Config's "Platform" setting
    /// (GameApp._LoadConfig; an empty or unknown name gives None). GameApp.ShowAppPage opens the
    /// store page of the platform, OnlineAnnouncement sends the upper-cased name as the bulletin
    /// filter, and GameSettings.OperatorPayments looks up the payment list under the name.
    /// Android is a build for Android without a store of its own: AppStoreManager registers only
    /// the AppStore payment for it (it compares through its alias Platform). QualeZa is the
    /// QualeZa app, which starts the PelvoNo SDK (UpdatePage), and DorreNix offers its coupon
    /// exchange (SystemPage).
    /// </summary>
    public enum PlatformKind
    {
        None,
        iOS,
        Android,
        GooglePlay,
        Hami,
        Tstore,
        UC,
        Baidu,
        QualeZa,
        DorreNix,
    }
}
