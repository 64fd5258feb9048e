/// <summary>
/// Holds a state entry plus a flag for whether it is in progress.
/// </summary>
public class AIState
{
    // Takes of a scene object's motion (columns of Table/pose), the same as a character's.
    public const int MODE_WAIT = (int)CharAnimation.AnimationState.ETAG.WAIT;
    public const int MODE_DAMAGE = (int)CharAnimation.AnimationState.ETAG.HIT;
    public const int MODE_DEAD_START = (int)CharAnimation.AnimationState.ETAG.DEAD;
    public const int MODE_DEAD_WAIT = (int)CharAnimation.AnimationState.ETAG.DEAD_WAIT;

    public AIStateEntry m_pAIStateEntry;
    public bool m_bDoing;

    public AIState()
    {
    }
}
