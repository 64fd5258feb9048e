/*
 * Shows a sequence of logo images as a page in the page manager, fading each in and out, then
 * swaps itself for the start page. Show builds a panel and contents under the given page's panel
 * and loads the contents prefab, whose first collected widget becomes the texture. It then starts
 * ShowNextLogo, which uses Invoke timers to fade out and advance. Hide destroys the panel and
 * resets the index.
 */
using UnityEngine;

public class LogoPage : UIPageManager.UIPage {
	[SerializeField] string[] fileList;
	[SerializeField] TweenValue fadeIn;
	[SerializeField] TweenValue fadeOut;
	
	[System.Serializable]
	public class TweenValue {
		public float start;
		public float end = 1f;
		public float duration = 2f;
	}
	
	/// <summary>
	/// Starts at -1 so the first increment in ShowNextLogo lands on index 0.
	/// </summary>
	int fileIndex = -1;
	
	UIPageManager manager;
	GameObject panel;
	GameObject contents;
	WidgetsCollector _widgetCollector;
	WidgetsCollector widgetCollector { 
		get {
			return _widgetCollector;
		}
		// Setting the collector also caches its texture, so collects[0] must be a GameObject that
		// has a UITexture.
		set {
			_widgetCollector = value;
			if (_widgetCollector != null)
				uiTexture = (_widgetCollector.collects[0] as GameObject).GetComponent<UITexture>();
		}
	}
	UITexture uiTexture;
	/// <summary>
	/// Static, so it starts true once per process and turns false on the first Show. Nothing here
	/// sets it back to true.
	/// </summary>
	static bool neverDisplay = true;
	public static bool NeverDisplay {
		get {
			return neverDisplay;
		}
		set {
			neverDisplay = value;
		}
	}
	
	void Start() {
	}
	
	public override void Initialize(UIPageManager manager) {
		this.manager = manager;
	}
	
	public override void Show(UIPageManager.UIPage p) {
		SetupUIWidgets(p.PagePanel.gameObject);
		NeverDisplay = false;
	}
	
	public override void Hide() {
		DestroyImmediate(panel);
		CleanUp();
	}
	
	public override string Name {
		get {
			return "LogoPage";
		}		
	}
	
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}

	void SetupUIWidgets(GameObject parent) {
		// Existing contents mean the sequence is already running, so a second Show does nothing.
		// Only the panel is reused when it survives.
		if (contents != null)
			return;
		if (panel == null) {
			panel = NGUITools.AddChild(parent);
			panel.name = "LogoPagePanel";
			panel.transform.localPosition = new Vector3(0, 0, -0.1f);
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "LogoPagePanelContents";
		contents.transform.localPosition = Vector3.zero;
		
		SetupMain();
		ShowNextLogo();
	}
	
	void FakeHiding() {
		Destroy(contents);
		CleanPart();
	}
	void CleanPart() {
		contents = null;
		fileIndex = -1;
	}
	void CleanUp() {
		CleanPart();	
		panel = null;
	}

	void OnDestroy() {
		fileList = null;
		fadeIn = null;
		fadeOut = null;
		
		manager = null;
		panel = null;
		contents = null;
		_widgetCollector = null;
		uiTexture = null;
	}
	
	void SetupMain() {
		widgetCollector = NGUITools.AddChild(contents, 
				Resources.Load("UILocal/Prefabs/LogoPageContents") as GameObject)
						.GetComponent<WidgetsCollector>();
	}
	
	bool SetupLogo(UITexture uiTexture, string fileName) {
		UITexture texture = uiTexture.GetComponent<UITexture>();
		texture.mainTexture = Resources.Load(fileName) as Texture;
		if (texture.mainTexture != null) {
			texture.MakePixelPerfect();
			return true;
		}
		else
			return false;
	}
		
	void ShowNextLogo() {
	    fileIndex++;
	    if (fileIndex < fileList.Length) { 
			if (SetupLogo(uiTexture, fileList[fileIndex])) {
				FadeIn();
				// With the default durations of 2 seconds each, the fade-out starts 3 seconds
				// after the fade-in and the next logo loads at 5 seconds.
				Invoke("FadOut", fadeIn.duration + 1f);
				Invoke("ShowNextLogo", fadeIn.duration + fadeOut.duration + 1f);
			}
			else
				ShowNextLogo();
		}
		else {
			// Reached after the last file, and at once when fileList is empty. Files that fail to
			// load are skipped by the recursive call above.
			manager.PopPage();
			manager.PushPage("StartPage");
		}
	}
	
	void FadeIn() {
		uiTexture.alpha = fadeIn.start;
		TweenAlpha.Begin (uiTexture.gameObject, fadeIn.duration, fadeIn.end);
	}
	
	void FadOut() {
		TweenAlpha.Begin(uiTexture.gameObject, fadeOut.duration, fadeOut.end);
	}
	
}
