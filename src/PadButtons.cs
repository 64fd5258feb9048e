/// <summary>
/// The six buttons of the battle game pad.
/// </summary>
public enum PadButtons
{
	PAD_BUTTON_1,
	PAD_BUTTON_2,
	PAD_BUTTON_3,
	PAD_BUTTON_4,
	PAD_BUTTON_5,
	PAD_BUTTON_6,
}
