// Part of the stand-in of the game's server (stubs/GameServer): it stands in for the game's real
// server, which is not part of this project.
//
// The state kept in memory per account: the account, its player, cards, decks, level records,
// mail, friends, arena records and store records. Nothing is written to disk.
using System.Collections.Generic;

namespace GameServer
{
    public sealed class Account
    {
        public int Id;
        public string User = string.Empty;
        public string Token = string.Empty;
        /// <summary>
        /// The code login/select_server hands out for the login/login that follows.
        /// </summary>
        public string ServerCode = string.Empty;
        public long LastLogin;
        /// <summary>
        /// Null until player/createPlayer.
        /// </summary>
        public Player Player;
    }

    public sealed class Player
    {
        public string Name = string.Empty;
        public int ElementType;
        public int Level = 1;
        public int Exp;
        public int Stamina;
        public long StaminaTime;
        public int Vitality;
        public long VitalityTime;
        public int SilverCoin;
        public int GoldCoin;
        public int FriendshipValue;
        public int HonorValue;
        public int SpiritPower;
        public int CardCapacityExtension;
        public int FriendNumExtension;
        public int CardGroupID;
        public long PromotionTime;
        public long OnlineGiftTime;
        public int OnlineGiftStep = -1;
        public int OnlineDays;
        public long LastOnlineDay = -1;
        /// <summary>
        /// The day counts of the online events whose rewards were taken.
        /// </summary>
        public readonly List<int> OnlineRewards = new List<int>();
        public int QuickBattleTimes;
        public long QuickBattleTime;
        public long ReikiLootTime;
        public long StaminaPackageTime;
        public bool NewbieGacha;
        /// <summary>
        /// The day (Wire.Day) the player last took the cup of coffee, -1 for never.
        /// </summary>
        public long CoffeeDay = -1;

        /// <summary>
        /// Cards by id (a GUID text), in the order they were got.
        /// </summary>
        public readonly Dictionary<string, CardState> Cards = new Dictionary<string, CardState>();
        /// <summary>
        /// Every card info id the player ever got (card/getRecords).
        /// </summary>
        public readonly List<int> CardRecords = new List<int>();
        /// <summary>
        /// Six decks of seven slots: a card id or null.
        /// </summary>
        public readonly List<List<string>> Groups = new List<List<string>>();
        /// <summary>
        /// Reikis by "cardID#index", and the ones rolled by card/lootReiki waiting for a choice.
        /// </summary>
        public readonly Dictionary<string, ReikiState> Reikis = new Dictionary<string, ReikiState>();
        public readonly Dictionary<string, ReikiState> LootedReikis = new Dictionary<string, ReikiState>();
        /// <summary>
        /// Level id to its best status (above 0: cleared).
        /// </summary>
        public readonly Dictionary<int, int> LevelRecords = new Dictionary<int, int>();
        public LevelInstance Instance;
        /// <summary>
        /// Passes of activity levels by "activityID#levelID", and purchases of purchase activities
        /// by activity id: purchase time, end time, count.
        /// </summary>
        public readonly Dictionary<string, int> ActivityPasses = new Dictionary<string, int>();
        public readonly Dictionary<int, long[]> ActivityPurchases = new Dictionary<int, long[]>();

        public readonly List<MailState> Mails = new List<MailState>();
        public int NextMailIndex = 1;
        public readonly List<int> Friends = new List<int>();
        public readonly List<int> Inviters = new List<int>();

        public readonly Dictionary<string, PvpRecord> PvpRecords = new Dictionary<string, PvpRecord>();
        public Gladiator OfferedGladiator;

        public readonly Dictionary<int, long> ProductTimestamps = new Dictionary<int, long>();
        public readonly List<string> PromoRewards = new List<string>();
        public readonly List<string> PromoCodes = new List<string>();
        public readonly List<string> RedeemedCodes = new List<string>();
    }

    public sealed class CardState
    {
        public string Id = string.Empty;
        public int InfoID;
        public int Level = 1;
        public int Exp;
        public bool Valuable;
        public bool NewGot = true;
        public long GotTime;
        public int SurpassTimes;
        public int[] SkillLevels = { 1, 1 };
        public int[] SkillExps = { 0, 0 };
    }

    public sealed class ReikiState
    {
        public string CardID = string.Empty;
        public int Index;
        public int SkillID;
        public int Level = 1;
    }

    public sealed class MailState
    {
        public int Index;
        /// <summary>
        /// Below 0 for a system mail, whose content the client formats with the attachment.
        /// </summary>
        public int SenderID;
        public string Sender = string.Empty;
        public string Receiver = string.Empty;
        public string Title = string.Empty;
        public string Content = string.Empty;
        public long TimeSend;
        public long TimeRead;
        public bool AttachmentGot;
        public int AttachmentType;
        public int AttachmentID;
        public int Attachment;
    }

    /// <summary>
    /// A level being played (level/enterLevel or pvp/enterPVPLevel until the leave).
    /// </summary>
    public sealed class LevelInstance
    {
        public bool Pvp;
        public int LevelID;
        public int CardGroupID;
        /// <summary>
        /// Rounds 0 (mobs), 1 (chests), 2 (random mob): each drop is [card info id, level, round id].
        /// </summary>
        public readonly List<List<int[]>> Drops = new List<List<int[]>>();
        public int ActivityID;
        public int HelperID;
        /// <summary>
        /// The helping player, its card as it was when the level was entered, and whether it is a
        /// friend or a stranger (ContactType).
        /// </summary>
        public Account Helper;
        public CardState HelperCard;
        public int HelperType;
        public Gladiator Gladiator;
        public string EventID = string.Empty;
        public string Code = string.Empty;
    }

    /// <summary>
    /// An arena opponent: another account's player, or one made up from the card table when there
    /// is none.
    /// </summary>
    public sealed class Gladiator
    {
        public int Id;
        public string Name = string.Empty;
        public int Level = 1;
        public CardState Card;
        public readonly List<CardState> Equipments = new List<CardState>();
    }

    public sealed class PvpRecord
    {
        public string EventID = string.Empty;
        public int Score;
        public int BattleCount;
        public int Victory;
        public readonly List<int> RewardIndexes = new List<int>();
    }
}
