/// <summary>
/// Holds a state entry plus a flag for whether it is in progress.
/// </summary>
public class AIState
{
    public AIStateEntry m_pAIStateEntry;
    public bool m_bDoing;

    public AIState()
    {
    }
}
