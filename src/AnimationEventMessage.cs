/*
 * NOTE : You can add callback functions in the animation asset by double clicking on the track.
 * Make sure that your event reveiver game object has this script. 
*/

using UnityEngine;

[RequireComponent (typeof (Animation))]
public class AnimationEventMessage : MonoBehaviour 
{
    /// <summary>
    /// The game object that will receive callbacks.
    /// </summary>
    public GameObject eventReveiver;

    /// <summary>
    /// The name of the callback function to SendMessage to the event receiver.
    /// </summary>
    public string functionName = "OnAnimationEvent";

	/// <summary>
	/// Called by animation events whose function name is OnEvent; the event string is forwarded to
	/// the receiver.
	/// </summary>
	void OnEvent (string name) 
    {
		Debug.Log("OnEvent " + name);
        if (eventReveiver == null)
            return;

        eventReveiver.SendMessage(functionName, name, SendMessageOptions.DontRequireReceiver);
    }

    void OnDestory()
    {
        eventReveiver = null;
        functionName = null;
    }
}
