/*
 * Minimal page that only creates a panel and one empty contents child, placed at local z -400.
 * UpdatePage takes that child as the parent for its loading box and dialogs. Show builds it once,
 * and Hide destroys the panel and clears both references so the next Show rebuilds it.
 */
using UnityEngine;
using Game;

public class UpdatePageTopFrame : UIPageManager.UIPage
{
	private UIPageManager manager = null;
	private GameObject panel = null;
	private GameObject contents = null;
	
	public override string Name
	{
		get { return "UpdatePageTopFrame"; }
	}

	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}
	
	private void Start()
	{
	}
	
	public override void Show(UIPageManager.UIPage topPage)
	{
		SetUIWeiget(topPage.PagePanel.gameObject);
	}
	
	public override void Hide()
	{
		if (panel != null)
		{
			DestroyImmediate(panel);
		}
		CleanUp();
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	private void SetUIWeiget(GameObject parent)
	{
		if (contents != null)
		{
			return;
		}
		
		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "UpdatePageTopFrame";
			panel.AddComponent<UIPanel>();
		}
		
		contents = NGUITools.AddChild(panel);
		contents.transform.localPosition = new Vector3(0, 0, -400);
		contents.name = "UpdatePageTopFrameContents";
	}
	
	private void CleanUp()
    {
		panel = null;
        contents = null;
    }
}
