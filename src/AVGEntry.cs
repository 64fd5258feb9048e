using System.Collections.Generic;

/// <summary>
/// One story scene: its lines of dialogue in order.
/// </summary>
public class AVGEntry : GUtEntry
{
    /// <summary>
    /// One line of dialogue and what the camera and the scene do with it.
    /// </summary>
    public class AVGMsgInfo
    {
        /// <summary>
        /// Who speaks: a monster id spawned for the scene, a negative value for the training
        /// teacher, anything else for the hero.
        /// </summary>
        public int m_iTalkCharacter;
        /// <summary>
        /// The line's text in AVGText.
        /// </summary>
        public int m_iAVGMsgID;
        /// <summary>
        /// 0 leaves the camera, 1 moves it to m_iLookTarget, 2 cuts to it, 3 moves to it without
        /// the zoom.
        /// </summary>
        public int m_iCameraWork;
        /// <summary>
        /// 0 the hero, 1 to 3 the treasure box, otherwise a monster id.
        /// </summary>
        public int m_iLookTarget;
        /// <summary>
        /// After the line: 1 removes every spawned character, a monster id removes that monster,
        /// 0 removes nothing.
        /// </summary>
        public int m_iDelTarget;
    }

    public int m_iAVGID;
    public List<AVGMsgInfo> m_liAVGMsgs = new List<AVGMsgInfo>();

    /// <summary>
    /// The column order is fixed: AVG id, talker, text id, camera work, look target, delete
    /// target. Each row adds one line.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int c = -1;
        m_iAVGID = _ToInt32(sRow, ++c, 0);
        AVGMsgInfo info = new AVGMsgInfo();
        info.m_iTalkCharacter = _ToInt32(sRow, ++c, 0);
        info.m_iAVGMsgID = _ToInt32(sRow, ++c, 0);
        info.m_iCameraWork = _ToInt32(sRow, ++c, 0);
        info.m_iLookTarget = _ToInt32(sRow, ++c, 0);
        info.m_iDelTarget = _ToInt32(sRow, ++c, 0);
        m_liAVGMsgs.Add(info);
    }
}
