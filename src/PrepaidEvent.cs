/*
 * Plain data holders for a top-up event. PrepaidEvent holds time bounds, spending thresholds and
 * one reward list per threshold. PrepaidReward describes one attachment with a sender, receiver,
 * title and text. PrepaidEventRecord holds one player's progress, with a gift record list that
 * starts as zeros.
 */
using System.Collections.Generic;

using Game;

public class PrepaidReward
{
    #region Variable
    public int thresholdIndex = 0;
    public int senderID = 0;
    public int receiverID = 0;
    public AttachmentKind attchmentKind; 
    public int attchmentID = 0; 
    public int attchmentAmount = 0; 
    public string title = "";
    public string context = "";
    #endregion
}

public class PrepaidEvent
{
    #region Variable
    public string id = "";
    public System.DateTimeOffset startTime;
    public System.DateTimeOffset endTime;
    // Threshold for each Reward
    public List<int> thresholds;
    // Rewards: thresholds.Count * List<PrepaidReward>.Count
    // Rewards[0] is for thresholds[0], ... and so on
    public List<List<PrepaidReward>> rewards;
    #endregion
    public PrepaidEvent () { }
}

/// <summary>
/// 儲值記錄(玩家)
/// </summary>
public class PrepaidEventRecord
{
    #region Variable
    public string eventID = "";
    public int goldPrepaid = 0;
    // recordSize == thresholds.Count
    public List<int> giftRecords;
    #endregion

    /// <summary>
    /// Static and mutable; a change affects only records built afterwards, not existing giftRecords
    /// lists.
    /// </summary>
    public static int recordSize = 6;

    public PrepaidEventRecord() {
        eventID = "";
        goldPrepaid = 0;
        // Capacity alone gives no elements, so the loop adds zeros to make indexes 0 to
        // recordSize-1 valid at once.
        giftRecords = new List<int>( recordSize );
        for (int i = 0; i < recordSize; ++i) giftRecords.Add(0);
    }

    /// <summary>
    /// Same as the default constructor except that the event ID is kept.
    /// </summary>
    public PrepaidEventRecord(string eventID) {
        this.eventID = eventID;
        goldPrepaid = 0;
        giftRecords = new List<int>( recordSize );
        for (int i = 0; i < recordSize; ++i) giftRecords.Add(0);
    }
}
