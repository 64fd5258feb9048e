/*
 * Draws a rank as two NGUI sprites stretched sideways: a foreground whose width is the current
 * rank and a background whose width is the maximum rank. Both widths come from the atlas sprite's
 * outer rect width multiplied by the count. Set is the entry point. It scales the sprites, layers
 * them and shows or hides them. It then calls SetDirection, which moves both sprites along x by
 * zero, the full width or half the width. SetDirection reads which sprites are active, so it has
 * to run after they are shown or hidden.
 */
using UnityEngine;

public class RankBar : MonoBehaviour
{
	public enum Dircetion
	{
		forward,
		backward,
		both,
	}
	
	[SerializeField] private UISprite foreground;
	[SerializeField] private UISprite background;
	[SerializeField] private Dircetion direction = Dircetion.both;
	
	[SerializeField] private int rank = 1;
	[SerializeField] private int maxRank = 2;
	
	public void Set(int rank, int maxRank, int depth = 5)
	{	
		// If either sprite is unassigned, Set returns without drawing anything or storing the new
		// values.
		if (foreground == null || background == null)
			return;

		{
			// A rank of zero or below hides both sprites, and depth is not applied.
			if (rank > 0)
			{
				SetSpritScale(foreground, rank);
				// The foreground sits one depth above the background, so it is drawn over the
				// background's left part.
				foreground.depth = depth + 1;
				foreground.MarkAsChanged();
				NGUITools.SetActiveSelf(foreground.gameObject, true);
				
				// With rank 3 and maxRank 5, a 5-unit background sits behind a 3-unit foreground.
				// With rank 5 and maxRank 5, the background is hidden.
				if (maxRank > rank)
				{
					SetSpritScale(background, maxRank);
					background.depth = depth;
					background.MarkAsChanged();
					NGUITools.SetActiveSelf(background.gameObject, true);
				}
				else
				{
					NGUITools.SetActiveSelf(background.gameObject, false);
				}
				
				SetDirection(direction);
			}
			else
			{
				NGUITools.SetActiveSelf(foreground.gameObject, false);
				NGUITools.SetActiveSelf(background.gameObject, false);
			}

			// Both values are stored even when both sprites were just hidden.
			this.rank = rank;
			this.maxRank = maxRank;
		}
	}

	/// <summary>
	/// Only x changes. The offsets use localScale.x, which SetSpritScale set to the full sprite
	/// width.
	/// </summary>
	private void SetDirection(Dircetion dir)
	{
		if (dir == Dircetion.forward)
		{
			if (background.gameObject.activeSelf)
			{
				background.transform.localPosition = new Vector3(0.0f, background.transform.localPosition.y,
					background.transform.localPosition.z);
				foreground.transform.localPosition = new Vector3(0.0f, foreground.transform.localPosition.y,
					foreground.transform.localPosition.z);
			}
			else
			{
				foreground.transform.localPosition = new Vector3(0.0f, foreground.transform.localPosition.y,
					foreground.transform.localPosition.z);
			}
		}
		else if (dir == Dircetion.backward)
		{
			if (background.gameObject.activeSelf)
			{
				background.transform.localPosition = new Vector3(-background.transform.localScale.x,
					background.transform.localPosition.y,
					background.transform.localPosition.z);
				// The foreground takes the background's width as its offset, so both bars share
				// one x.
				foreground.transform.localPosition = new Vector3(-background.transform.localScale.x,
					foreground.transform.localPosition.y,
					foreground.transform.localPosition.z);
			}
			else
			{
				foreground.transform.localPosition = new Vector3(
					-foreground.transform.localScale.x,
					foreground.transform.localPosition.y,
					foreground.transform.localPosition.z);
			}
		}
		else
		{
			if (background.gameObject.activeSelf)
			{
				// With a background 50 wide, both sprites go to x = -25.
				background.transform.localPosition =
					new Vector3(-background.transform.localScale.x / 2.0f,
						background.transform.localPosition.y,
						background.transform.localPosition.z);
				foreground.transform.localPosition =
					new Vector3(-background.transform.localScale.x / 2.0f,
						foreground.transform.localPosition.y,
						foreground.transform.localPosition.z);
			}
			else
			{
				foreground.transform.localPosition =
					new Vector3(-foreground.transform.localScale.x / 2.0f,
						foreground.transform.localPosition.y,
						foreground.transform.localPosition.z);
			}
		}
	}
	
	private void SetSpritScale(UISprite sprite, float val)
	{
		var rect = sprite.GetAtlasSprite().outer;
		// With an outer rect 16 wide and 20 high and val 3, the scale is (48, 20, 1). A zero width
		// is clamped to 0.01.
		float _width = Mathf.Max((float) rect.width * val, 0.01f);
		float _hight = Mathf.Max((float) rect.height, 0.01f);
		Vector3 _scale = new Vector3(_width, _hight, 1.0f);
		sprite.transform.localScale = _scale;
	}
}
