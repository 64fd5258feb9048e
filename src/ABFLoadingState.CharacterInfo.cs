/// <summary>
/// Nested here so that, inside ABFLoadingState only, CharacterInfo names this type rather than
/// Unity's.
/// </summary>
public partial class ABFLoadingState
{
    public static class CharacterInfo
    {
        /// <summary>
        /// A character's camp, which picks the frame of its HUD head icon (HUDPlayerState): the
        /// cards' camps are 1 to 4.
        /// </summary>
        public enum ECamp
        {
            /// <summary>No camp: the frame without a camp colour.</summary>
            ENEMY_NPC = 0,
        }
    }
}
