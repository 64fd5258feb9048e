// Replacement of NGUI's UIFilledSprite (a Unity plug-in no registry serves): a sprite shown up to its fill amount; draws nothing.
using UnityEngine;

/// <summary>NGUI 2.x's filled sprite: a UISprite whose fillAmount says how much of it shows.</summary>
public class UIFilledSprite : UISprite
{
}
