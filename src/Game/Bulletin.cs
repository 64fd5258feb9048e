namespace Game
{
    /// <summary>
    /// One bulletin from bulletin/getBulletins: its text, link, picture and button, the place it is
    /// shown (Kind) and its time window (Unix seconds).
    /// </summary>
    public class Bulletin
    {
        /// <summary>
        /// Where the bulletin is shown; the reply's "kind" number.
        /// </summary>
        public enum Kind
        {
            /// <summary> The system page's announcement list. </summary>
            Common = 0,
            /// <summary> The pop-up over the lobby's top page. </summary>
            TOP = 1,
            /// <summary> The gacha page. </summary>
            GACHA = 2,
            Gacha = GACHA,
        }

        public string m_Content;
        public string m_HyperLink;
        public string m_PictureURL;
        public string m_ButtonText;
        public Kind m_Kind;
        public long m_StartUnixTime;
        public long m_EndUnixTime;
    }
}
