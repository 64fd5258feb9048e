/*
 * Holds game-wide limits and timings as static readonly ints, so other code reads them at run time
 * instead of inlining them as constants would be.
 */
namespace Game
{
    public class Common
    {
        // Constants
        public static readonly int MaxCardGroupMemberNum = 7;

        public static readonly int MaxGeneralCardNum = 3;
        public static readonly int MaxEquipmentCardNum = 4;

        public static readonly int MaxCardGroupNum = 6;
        public static readonly int MaxLevelCardGroupNum = 5;

        public static readonly int MaxFeedCardNum = 6;

        public static readonly int MaxSaleCardNum = 10;

        public static readonly int MaxCardMaterialNum = 6;

        public static readonly int MaxUpdateCardPropertyNum = 25;

        public static readonly int ArenaGroupIndex = 5;

        /// <summary>
        /// 360 seconds is six minutes per point, so ten points regenerate in an hour.
        /// </summary>
        public static readonly int RegenSecondsPerStamina = 360;
    }
}
