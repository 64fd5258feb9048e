/*
 * Shows a rank-up screen for one card by opening a CardTextureDisplay in RankUp mode on this
 * object. A click on the screen is reported through OnFinishAnimation.
 */
using UnityEngine;

public class RankUpAnimation : CardPageAnimation
{
	public CardTextureDisplay textureDisplay;

	// Use this for initialization
	void Start () 
	{
	}
	
	public override void DisplayAnimation (object data)
	{
		// The data argument must be a Game.Card. Any other type fails the cast.
		Game.Card card = (Game.Card)data;
		CardTextureDisplay.Properties properties = new CardTextureDisplay.Properties();
		properties.card = new Game.Card[1]{card};
		properties.OnScreenClick = OnAnimationFinish;
		properties.type = CardTextureDisplay.DisplayType.RankUp;
		properties.bootomBtnState = false;
		textureDisplay = CardTextureDisplay.Show(this.gameObject,new Vector3(0f, 0f, -3f), properties);
	}
	
	private void OnAnimationFinish(UIPageAnimation page)
	{
		// Nothing is reported if no listener is set.
		if(OnFinishAnimation != null)
			OnFinishAnimation(this);
	}
	
	private void OnDestroy() 
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
