/*
 * Drives one camp tab. Selected recolors the label and swaps every button sprite to the camp's tab
 * graphic, or to one shared sprite with a gray label when the tab is not selected. Locked shows a
 * lock icon and turns off the collider, so a locked tab cannot be clicked.
 */
using UnityEngine;

public class BattlePageTag : MonoBehaviour {
	public int Camp { get; set; }
	public UILabel label;
	public UISprite icon_lock;
	public UIImageButton btn;
	
	bool selected;
	public bool Selected {
		set {
			selected = value;
			
			if(selected) {
				label.color = Color.red;
				
				string spriteName = string.Empty;
				// Camps 0 to 3 each get their own label color and sprite; any other Camp keeps the
				// red label set above and an empty sprite name.
				switch(Camp) {
					case 0:
						label.color = Color.yellow;
						spriteName = "k02_p74";
						break;
					case 1:
						label.color = new Color(0.82f, 0.51f, 1f);
						spriteName = "k02_p72";
						break;
					case 2:
						label.color = Color.green;
						spriteName = "k02_p73";
						break;
					case 3:
						label.color = Color.red;
						spriteName = "k02_p71";
						break;
				}
				btn.normalSprite = spriteName;
				btn.disabledSprite = spriteName;
				btn.hoverSprite = spriteName;
				btn.pressedSprite = spriteName;
				btn.target.spriteName = spriteName;
			}
			else {
				label.color = Color.gray;
				
				string spriteName = "k02_p75";
				btn.normalSprite = spriteName;
				btn.disabledSprite = spriteName;
				btn.hoverSprite = spriteName;
				btn.pressedSprite = spriteName;
				btn.target.spriteName = spriteName;
			}
		}
		get {
			return selected;
		}
	}
	
	bool locked;
	public bool Locked {
		set {
			locked = value;
			
			icon_lock.gameObject.SetActive(locked);
			if(collider != null) {
				collider.enabled = !locked;
			}
		}
		get {
			return locked;
		}
	}
}
