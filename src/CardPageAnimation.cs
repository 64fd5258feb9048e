/*
 * Base for page animations: ExcuteAnimation stores the finish callback and runs DisplayAnimation,
 * whose default reports completion at once.
 */
using UnityEngine;

public abstract class CardPageAnimation
    :
    MonoBehaviour
{

    public delegate void FinishCallBack(CardPageAnimation cpa);

    public FinishCallBack OnFinishAnimation;

    public void ExcuteAnimation(FinishCallBack fn , object data)
    {
        OnFinishAnimation = fn;

        DisplayAnimation(data);
    }

    /// <summary>
    /// Overrides that skip this base call must invoke OnFinishAnimation themselves, or the caller
    /// never continues.
    /// </summary>
    public virtual void DisplayAnimation(object data)
    {
        if(OnFinishAnimation != null)
        {
            OnFinishAnimation(this);
        }
    }

}
