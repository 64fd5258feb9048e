using System.Collections.Generic;

/// <summary>
/// One tutorial script: its lines in order.
/// </summary>
public class TutorialEntry : GUtEntry
{
    /// <summary>
    /// One line of the script, the HUD control it points at and what the camera and the scene do
    /// with it.
    /// </summary>
    public class TutorialInfo
    {
        /// <summary>
        /// Who speaks: 0 the player, 1 the leader, a monster id spawned for the script, or minus a
        /// card id.
        /// </summary>
        public int m_iTalkCharacter;
        /// <summary>
        /// The line's text in AVGText.
        /// </summary>
        public int m_iAVGMsgID;
        /// <summary>
        /// HUDAVG.Side of the dialogue board: 0 bottom, 1 top.
        /// </summary>
        public int m_iBoardSide;
        /// <summary>
        /// The HUD control the arrow points at (1 HP … 14 kill count, see
        /// ABFTutorialState._getArrowTarget); 0 none. A button target waits for its press.
        /// </summary>
        public int m_iArrowTargetID;
        /// <summary>
        /// TrainingMarkManager.MarkTpye of the arrow.
        /// </summary>
        public int m_iArrowSide;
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

    public int m_iTutorialID;
    public List<TutorialInfo> m_liTutorialInfos = new List<TutorialInfo>();

    /// <summary>
    /// The column order is fixed: tutorial id, talker, text id, board side, arrow target, arrow
    /// side, camera work, look target, delete target. Each row adds one line.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int c = -1;
        m_iTutorialID = _ToInt32(sRow, ++c, 0);
        TutorialInfo info = new TutorialInfo();
        info.m_iTalkCharacter = _ToInt32(sRow, ++c, 0);
        info.m_iAVGMsgID = _ToInt32(sRow, ++c, 0);
        info.m_iBoardSide = _ToInt32(sRow, ++c, 0);
        info.m_iArrowTargetID = _ToInt32(sRow, ++c, 0);
        info.m_iArrowSide = _ToInt32(sRow, ++c, 0);
        info.m_iCameraWork = _ToInt32(sRow, ++c, 0);
        info.m_iLookTarget = _ToInt32(sRow, ++c, 0);
        info.m_iDelTarget = _ToInt32(sRow, ++c, 0);
        m_liTutorialInfos.Add(info);
    }
}
