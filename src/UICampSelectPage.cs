/*
 * Shows the camp choice screen. Show builds the panel once and fresh contents each time, loads the
 * widget prefab, attaches the clips and plays the enter clip. A camp button writes 0, 1 or 2 into
 * UpdatePage.Instance.Camp, locks the buttons and after one second moves to the character select
 * page. Back plays the leave clip and pops the page. The contents field serves as the shown flag,
 * and the asset map for the portrait and map textures is kept until the component is destroyed.
 */
using UnityEngine;

public class UICampSelectPage : UIPageManager.UIPage
{
	public AnimationClip[] PageContentsAni = null;
	private UIPageManager manager = null;
	private GameObject panel = null;
	private GameObject contents = null;
	private WidgetsCollector widgets = null;
	private ABAssetModel assetmodel = null;
	
	//---------------------------------------------------------------------------------
	public override string Name
	{
		get { return "UICampSelectPage"; }
	}
	public override void Show(UIPageManager.UIPage p)
	{
		// A non-null contents means the page is already built, so a repeated Show is ignored.
		// FakeHiding and Hide clear it so the next Show rebuilds.
		if (contents != null)
			return;
		// The panel survives FakeHiding, so coming back to this page rebuilds only the contents
		// inside the existing panel.
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.AddComponent<UIPanel>();
			panel.name = "CampSelectPanel";
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "CampSelectContents";
		SetupUIWidgets();
		SetupAnimations();
		PlayAnimation("enter", null);
	}
	public override void Hide()
	{
		// Destroying the panel also removes the contents beneath it. CleanUp then nulls both
		// references so Show starts from scratch.
		DestroyImmediate(panel);
		CleanUp();
	}
	public override UIPanel PagePanel
	{
		get { return panel.GetComponent<UIPanel>(); }
	}
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	//---------------------------------------------------------------------------------
	public void OnBtnClicked(GameObject src)
	{
		if (src == BackButton)
		{
			// The callback is a method name that Invoke runs 0.25 seconds later, so renaming
			// OnLeaveCompleted2 silently breaks back navigation.
			PlayAnimation("leave", "OnLeaveCompleted2");
		}
		else if (src == WeiButton || src == SuButton || src == WuButton)
		{
			if (src == WeiButton)
			{
				// Camp indices follow button order. UICharacterSelectPage uses this value to pick
				// its title id and flag.
				UpdatePage.Instance.Camp = 0;
				// The colliders are turned off before the one-second wait so that further clicks
				// cannot queue a second page push.
				DisableButtons();
				NGUITools.SetActive(SuSFX, false);
				NGUITools.SetActive(WuSFX, false);
				PlayAnimation("weiLeave", null);
				Invoke("OnLeaveCompleted", 1);
			}
			else if (src == SuButton)
			{
				UpdatePage.Instance.Camp = 1;
				DisableButtons();
				NGUITools.SetActive(WeiSFX, false);
				NGUITools.SetActive(WuSFX, false);
				PlayAnimation("suLeave", null);
				Invoke("OnLeaveCompleted", 1);
			}
			else
			{
				UpdatePage.Instance.Camp = 2;
				DisableButtons();
				NGUITools.SetActive(WeiSFX, false);
				NGUITools.SetActive(SuSFX, false);
				PlayAnimation("wuLeave", null);
				Invoke("OnLeaveCompleted", 1);
			}
		}
	}
	private void PlayLeave(string callBack)
	{
		PlayAnimation("leave");
		Invoke(callBack, 0.25f);
	}

	private void PlayAnimation(string clipName)
	{
	}
	
	public void OnLeaveCompleted()
	{
		// Only the contents are destroyed. The panel stays so this page can be rebuilt when the
		// pushed page pops back.
		FakeHiding();
		manager.PushPage("UICharacterSelectPage");
	}
	
	public void OnLeaveCompleted2()
	{
		manager.PopPage();
	}
	
	//---------------------------------------------------------------------------------
	private	GameObject BackButton{get{return widgets.collects[0] as GameObject;}}
	/// <summary>
	/// Each accessor reads a fixed slot of the prefab's WidgetsCollector list, so the prefab's
	/// collect order must match these indices.
	/// </summary>
	private	GameObject WeiButton{get{return widgets.collects[1] as GameObject;}}
	private	GameObject SuButton{get{return widgets.collects[2] as GameObject;}}
	private	GameObject WuButton{get{return widgets.collects[3] as GameObject;}}
	private	UILabel TopTitle{get{return (widgets.collects[4] as GameObject).GetComponent<UILabel>();}}
	private	UILabel InfoTitle{get{return (widgets.collects[5] as GameObject).GetComponent<UILabel>();}}
	private	UILabel InfoContent{get{return (widgets.collects[6] as GameObject).GetComponent<UILabel>();}}
	private	UITexture GirlTexture{get{return (widgets.collects[7] as GameObject).GetComponent<UITexture>();}}
	private	GameObject WeiSFX{get{return widgets.collects[8] as GameObject;}}
	private	GameObject SuSFX{get{return widgets.collects[9] as GameObject;}}
	private	GameObject WuSFX{get{return widgets.collects[10] as GameObject;}}
	private	UITexture mapTex{get{return (widgets.collects[11] as GameObject).GetComponent<UITexture>();}}
	
	//---------------------------------------------------------------------------------
	private void Start()
	{
	}
	
	private void SetupUIWidgets()
	{
		string wName;
		
		// The online flag chooses between two content prefabs, and both must expose the same
		// widget slots.
		if(Game.GameApp.Instance.IsOnNet)
			wName = "UILocal/Prefabs/CampSelectContentV2_KR";
		else
			wName = "UILocal/Prefabs/CampSelectContentV2";
		
		// The prefab is instantiated under contents, so destroying contents in FakeHiding also
		// removes it.
		widgets = (NGUITools.AddChild(contents,Resources.Load(wName) as GameObject)).GetComponent<WidgetsCollector>();
		

		SetupButton(BackButton, MainUIGeneral.FormatString(5000011));//返回
		
		SetupButton(WeiButton, string.Empty);
		SetupButton(SuButton, string.Empty);
		SetupButton(WuButton, string.Empty);
		
		TopTitle.text = MainUIGeneral.FormatString(5001009);
		InfoTitle.text = MainUIGeneral.FormatString(5001071);
		InfoContent.text = MainUIGeneral.FormatString(5001072);
		
		// The portrait stays hidden until OnAssetLoadFinish assigns the loaded texture.
		GirlTexture.enabled = false;
		
		System.Action<Object> girlLoadSucceed = (Object asset) => {
			GirlTexture.enabled = true;
			GirlTexture.mainTexture = asset as Texture;
		};
		
		System.Collections.Generic.List<string> loadAssetList = new System.Collections.Generic.List<string>();
		loadAssetList.Add("Texture/Figure/k02_p70");
		loadAssetList.Add("Texture/UI/landscape_02");
		
		ABAssetModel.Listener loadAssetModel = new ABAssetModel.Listener();
		//load complete
		loadAssetModel.onLoadComplete = OnAssetLoadFinish;
		
		//begin loading asset map
		if (assetmodel != null)
			assetmodel.ReleaseAssetMap();
		// A map from an earlier Show is released just above, because returning to this page runs
		// SetupUIWidgets again.
		assetmodel = new ABAssetModel();
		assetmodel.InceptTask(loadAssetList, loadAssetModel);
		
	}
	
	/// <summary>
	/// The index argument is ignored. Both textures are fetched by the same path strings listed in
	/// SetupUIWidgets, so the two places must be edited together.
	/// </summary>
	void OnAssetLoadFinish(int index){
		GirlTexture.enabled = true;
		mapTex.enabled = true;
		GirlTexture.mainTexture = assetmodel.GetAsset("Texture/Figure/k02_p70") as Texture;
		mapTex.mainTexture = assetmodel.GetAsset("Texture/UI/landscape_02") as Texture;
	}
	
	private void SetupButton(GameObject button, string text)
	{
		if (button.GetComponentInChildren<UILabel>() != null)
		{
			button.GetComponentInChildren<UILabel>().text = text;
		}
		// Clicks arrive as a message naming OnBtnClicked on this object, which then compares the
		// sender against the widget slots.
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	private void SetupAnimations()
	{
		// Clips are attached only when the widget root has no Animation yet. PageContentsAni needs
		// at least five entries, in the order enter, weiLeave, suLeave, wuLeave, leave.
		if (widgets.gameObject.animation == null)
		{
			widgets.gameObject.AddComponent<Animation>();
			widgets.gameObject.animation.AddClip(PageContentsAni[0], "enter");
			widgets.gameObject.animation.AddClip(PageContentsAni[1], "weiLeave");
			widgets.gameObject.animation.AddClip(PageContentsAni[2], "suLeave");
			widgets.gameObject.animation.AddClip(PageContentsAni[3], "wuLeave");
			widgets.gameObject.animation.AddClip(PageContentsAni[4], "leave");
		}
	}
	
	private void PlayAnimation(string clipName, string callback)
	{
		widgets.gameObject.animation.Play(clipName);
		if (callback != null)
		{
			Invoke(callback, 0.25f);
		}
	}
	
	private void DisableButtons()
	{
		BackButton.GetComponent<BoxCollider>().enabled = false;
		WeiButton.GetComponent<BoxCollider>().enabled = false;
		SuButton.GetComponent<BoxCollider>().enabled = false;
		WuButton.GetComponent<BoxCollider>().enabled = false;
		GirlTexture.enabled = false;
	}
	
	private void CleanPart()
	{
		contents = null;
	}
	private void CleanUp()
	{
		CleanPart();
		panel = null;
	}
	//fake to hide page for other page view
	private void FakeHiding()
	{
		Destroy(contents);
		CleanPart();
	}
	#region IDispose interface
	
	void OnDestroy()
	{
		// The current asset map is released when the component is destroyed, not on Hide.
		if (assetmodel != null) {
			assetmodel.ReleaseAssetMap();
			assetmodel = null;
		}
		MRelease.ClearAllObjectPoint(this);
	}
	#endregion
}
