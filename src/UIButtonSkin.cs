/// <summary>
/// The four sprite names of a UIImageButton's states, kept together so a button can change its look
/// at once.
/// </summary>
[System.Serializable]
public class UIButtonSkin
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
}
