/*
 * Loading screen page for UIPageManager. Show adds a panel under the top page's panel and
 * instantiates the loading prefab. It then fills the tip label with a random tip and hides it, and
 * scales the background and logo to the screen width. UpdatePage later toggles the tip and the
 * state group through EnableTip and EnableLoadingState. Widgets are read by index from the
 * prefab's WidgetsCollector: 0 tip label, 1 background, 2 logo, 3 state group.
 */
using UnityEngine;

public class UpdateLoadingPage : UIPageManager.UIPage
{
	private UIPageManager manager = null;
	private GameObject panel = null;
	private GameObject contents = null;

	public override string Name
	{
		get { return "UpdateLoadingPage"; }
	}

	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}

	private UITexture background
	{
		get { return (contents.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UITexture>(); }
	}

    private UITexture logo
    {
        get { return (contents.GetComponent<WidgetsCollector>().collects[2] as GameObject).GetComponent<UITexture>(); }
    }

    public GameObject stateContent
    {
        get { return contents.GetComponent<WidgetsCollector>().collects[3] as GameObject;}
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
		// Repeated Show calls keep the existing contents instead of instantiating another copy.
		if (contents != null)
		{
			return;
		}
		
		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "UpdateLoadingPagePanel";
			panel.AddComponent<UIPanel>();
		}

		GameObject pageContents = Resources.Load("UILocal/Prefabs/UpdateLoadingPageContents") as GameObject;
		contents = NGUITools.AddChild(panel, pageContents);
		contents.name = "UpdateLoadingPageContents";
		contents.transform.localPosition = Vector3.zero;

		UILabel tipLabel = (contents.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UILabel>();
		tipLabel.text = CommonData.Instance.GetRandomTip();

		SetupBackgroundSize();
        NGUITools.SetActive(tipLabel.gameObject, false);
	}

	private void SetupBackgroundSize()
	{
		float pixelSize = 1f;
		// Without a UIRoot above the panel, pixelSize stays 1 and the target width is in raw
		// screen pixels.
		UIRoot root = NGUITools.FindInParents<UIRoot>(panel);
		if (root != null)
		{
			pixelSize = UIRoot.GetPixelSizeAdjustment(background.gameObject);
		}

		float targetWidth = Screen.width * pixelSize;

        float _origScaleWidth = background.transform.localScale.x;
		// The background's x scale becomes the target width, and its y scale grows by the same
		// ratio. For example, screen 960, pixel size 1 and old scale 480 by 320 give a ratio of 2
		// and a new scale of 960 by 640.
		float _newScaleWidth = targetWidth / (_origScaleWidth);
		float _newScaleHeight = background.transform.localScale.y * (_newScaleWidth);

        float _origScaleHeight = background.transform.localScale.y;
        float _newScaleLogWidth = targetWidth / (_origScaleWidth);
        // The logo is scaled by targetWidth/oldX on x and newHeight/oldY on y. Both ratios are
        // equal, so with the numbers above the logo doubles on both axes.
        float _newScaleLogHeight = _newScaleHeight / _origScaleHeight;

		background.transform.localScale = new Vector3(targetWidth, _newScaleHeight, 1);
        Vector3 logoScale = logo.transform.localScale;
        logoScale.x *= _newScaleLogWidth;
        logoScale.y *= _newScaleLogHeight;
        logo.transform.localScale = logoScale;
    }

    public void EnableTip(bool enable)
    {
        GameObject tipLabel = (contents.GetComponent<WidgetsCollector>().collects[0] as GameObject);
        NGUITools.SetActive(tipLabel, enable);
    }

    public void EnableLoadingState(bool enable)
    {
        // stateContent is the widget at index 3. It is reached through
        // UpdatePage.ShowLoadingState.
        NGUITools.SetActive(stateContent, enable);
    }
    private void CleanUp()
    {
		panel = null;
        contents = null;
    }

    private void FakeHiding()
    {
        Destroy(contents);
    }

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
