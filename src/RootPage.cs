/*
 * Bottom page for the UI page manager, named "_ROOT_"; Show, Hide and Initialize do nothing, and
 * its panel is the assigned rootPanel.
 */
using UnityEngine;

public class RootPage : UIPageManager.UIPage {
	public UIPanel rootPanel;
	
	public override string Name
	{
		get
		{
			return "_ROOT_";
		}
	}

	public override void Show(UIPageManager.UIPage topPage)
	{

	}

	public override void Hide()
	{
	}

	public override UIPanel PagePanel
	{
		get
		{
			return rootPanel;
		}
	}

	public override void Initialize(UIPageManager manager)
	{
	}
}
