/// <summary>
/// The character's takes. Nested here so that, inside CharAnimation only, AnimationState names
/// these tags; Unity's AnimationState is written in full there.
/// </summary>
public partial class CharAnimation
{
    public static class AnimationState
    {
        /// <summary>
        /// A take of a motion: its value is the take's column in Table/pose.
        /// </summary>
        public enum ETAG
        {
            WAIT = 0,
            MOVE,
            FADE_IN,
            FADE_OUT,
            DEAD,
            DEAD_WAIT,
            DEAD_REVIVE,
            HIT,
            HIT_UNKNOW_01,
            HIT_UNKNOW_02,
            HIT_UNKNOW_03,
            HIT_UNKNOW_04,
            HIT_UNKNOW_05,
            HIT_03,
            HIT_04,
            DODGE,
            RIDE_WAIT,
            RIDE_MOVE,
            RIDE_DEAD,
            RIDE_DEAD_WAIT,
            RIDE_ATTACK,
            ATTACK_01,
            ATTACK_02,
            ATTACK_03,
            ATTACK_04,
            ATTACK_05,
            ATTACK_05_CAUGHT,
            SKILL,
            SKILL_CAUGHT,
            MUSO,
            MUSO_CAUGHT,
            EMO,
            HIT_CAUGHT_SPEAR_SKILL04,
            HIT_CAUGHT_PUNCH_ATTACK05,
            HIT_CAUGHT_PUNCH_SKILL03,
            HIT_CAUGHT_PUNCH_SKILL04,
            HIT_CAUGHT_HEAVY_ATTACK05,
            SKILL_2,
            SKILL_CAUGHT_2,
            SKILL_3,
            SKILL_CAUGHT_3,
        }
    }
}
