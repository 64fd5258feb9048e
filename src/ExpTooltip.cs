/*
 * Shows a player experience tooltip while the attached widget is held. OnPress records when a
 * press starts, Update creates the tooltip once the hold passes 0.3 seconds, and release fades it
 * out and destroys it. The text shows level, accumulated experience and the experience still
 * needed for the next level.
 */
using UnityEngine;
using Game;


public class ExpTooltip : MonoBehaviour {
	
	private bool pressed = false;
	private float pressedTime = 0f;
	
	private GameObject toolTip;
	
	void OnPress(bool isDown)
	{
		pressed = isDown;
		if (pressed)
		{
			pressedTime = Time.time;
		}
		else
		{
			if (toolTip != null)
			{
				TweenAlpha anim = toolTip.GetComponent<TweenAlpha>();
				anim.Play(false);
			    // The destroy delay matches the 0.5-second fade set up in Update.
			    GameObject.Destroy(toolTip, 0.5f);
				toolTip = null;
			}
		}
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if (pressed)
		{
			// The null check creates the tooltip only once per hold; release clears the field, so
			// the next hold makes a new one.
			if (toolTip == null && Time.time - 0.3f > pressedTime)
			{
        		PlayerData playerInfo = GameApp.Instance.SelfData;
				toolTip = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/ExpTooltip") as GameObject);
				
				Vector3 touchPos = Input.GetTouch(0).position;
				Vector3 tooltipPos = new Vector3(touchPos.x, touchPos.y, touchPos.z);
				tooltipPos.z = this.gameObject.transform.position.z;
           		// Show ToolTip
				toolTip.transform.position = 
            		this.transform.root.GetChild(0).camera.ScreenToWorldPoint(tooltipPos);
				Vector3 tooltipLocalPos = toolTip.transform.localPosition;
				
				// A touch left of this point still places the tooltip at local x 270.
				if (tooltipLocalPos.x < 270f)
				{
					tooltipLocalPos.x = 270f;
				}
				tooltipLocalPos.z = -10f;
				toolTip.transform.localPosition  = tooltipLocalPos;
				WidgetsCollector collector = toolTip.GetComponent<WidgetsCollector>();
				(collector.collects[0] as GameObject).GetComponent<UILabel>().text = 
					string.Format(MainUIGeneral.FormatString(5000072), 
					              playerInfo.Level, playerInfo.AccumulatedExp, playerInfo.NextLvExp - playerInfo.Exp);
				TweenAlpha anim = toolTip.AddComponent<TweenAlpha>();
				anim.from = 0f;
				anim.duration = 0.5f;
			}
		}
	}
}
