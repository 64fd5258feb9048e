/*
 * Lets the player choose between two characters after a camp has been picked. Show builds the
 * contents and plays the enter clip. At 0.5 seconds it shrinks the unselected card, and at 0.6
 * seconds it wires the two card buttons. Card clicks write 0 or 1 into
 * UpdatePage.Instance.Character and swap the enlarged highlight using scale and alpha tweens. OK
 * plays leave1 or leave2 and pushes the confirm page, while Back pops. The flag, camp effect and
 * card textures come from an asset map and are enabled only once it finishes loading.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharacterSelectPage : UIPageManager.UIPage
{
	public AnimationClip[] PageContentsAni = null;
	public List<Texture> CampList = null;
	private UIPageManager manager = null;
	private GameObject panel = null;
	private GameObject contents = null;
	private WidgetsCollector widgets = null;
	private ABAssetModel assetmodel = null;
	
	//---------------------------------------------------------------------------------
	public override string Name
	{
		get { return "UICharacterSelectPage"; }
	}
	public override void Show(UIPageManager.UIPage p)
	{
		if (contents != null)
			return;
		if (panel == null)
		{
			panel = NGUITools.AddChild(p.PagePanel.gameObject);
			panel.AddComponent<UIPanel>();
			panel.name = "CharacterSelectPanel";
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "CharacterSelectContents";
		SetupUIWidgets();
		SetupAnimations();
		PlayAnimation("enter", null);
		// Both delays are name-based Invoke calls timed from Show, independent of how long the
		// enter clip runs.
		Invoke("OnEnterCompleted", 0.5f);
		Invoke("SetupCharactersButton", 0.6f);
	}
	public override void Hide()
	{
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
			// leaveBack is bound to the same clip as leave2 in SetupAnimations.
			PlayAnimation("leaveBack", "OnLeaveCompleted2");
		}
		else if (src == OKButton)
		{
			// Character 0 leaves with leave1; any other value takes leave2.
			if (UpdatePage.Instance.Character == 0)
			{
				PlayAnimation("leave1", "OnLeaveCompleted");
			}
			else
			{
				PlayAnimation("leave2", "OnLeaveCompleted");
			}
		}
		else if (src == Char1Button)
		{
			// Clicking the card that is already selected does nothing, so the swap tween never
			// replays on the current choice.
			if (UpdatePage.Instance.Character != 0)
			{
				UpdatePage.Instance.Character = 0;
				SetCardSpriteTween(UpdatePage.Instance.Character);
			}
		}
		else if (src == Char2Button)
		{
			if (UpdatePage.Instance.Character != 1)
			{
				UpdatePage.Instance.Character = 1;
				SetCardSpriteTween(UpdatePage.Instance.Character);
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
		this.FakeHiding();
		// Only the contents are destroyed, so this page's panel remains for when the confirm page
		// pops back.
		this.manager.PushPage("UICreateConfirmPage");
	}
	
	public void OnLeaveCompleted2()
	{
		this.manager.PopPage();
	}
	
	public void OnEnterCompleted()
	{
		SetDefaultSelect(UpdatePage.Instance.Character);
	}
	
	//---------------------------------------------------------------------------------
	private	GameObject Background{get{return widgets.collects[0] as GameObject;}}
	/// <summary>
	/// Slot indices must match the prefab's WidgetsCollector order. Slots 12 to 14 are cast
	/// straight to Texture rather than to GameObject.
	/// </summary>
	private	UITexture Char1Selected{get{return (widgets.collects[1] as GameObject).GetComponent<UITexture>();}}
	private	UITexture Char1{get{return (widgets.collects[2] as GameObject).GetComponent<UITexture>();}}
	private	UITexture Char2Selected{get{return (widgets.collects[3] as GameObject).GetComponent<UITexture>();}}
	private	UITexture Char2{get{return (widgets.collects[4] as GameObject).GetComponent<UITexture>();}}
	private	GameObject BackButton{get{return widgets.collects[5] as GameObject;}}
	private	GameObject OKButton{get{return widgets.collects[6] as GameObject;}}
	private	UILabel TopTitle{get{return (widgets.collects[7] as GameObject).GetComponent<UILabel>();}}
	private	GameObject Char1Button{get{return widgets.collects[8] as GameObject;}}
	private	GameObject Char2Button{get{return widgets.collects[9] as GameObject;}}
	private	UILabel InfoLabel{get{return (widgets.collects[10] as GameObject).GetComponent<UILabel>();}}
	private	GameObject Camp1{get{return widgets.collects[11] as GameObject;}}
	private Texture waiLabelTex{get{return widgets.collects[12] as Texture;}}
	private Texture suLabelTex{get{return widgets.collects[13] as Texture;}}
	private Texture wuLabelTex{get{return widgets.collects[14] as Texture;}}
	private UITexture CampFlag{get{return (widgets.collects[15] as GameObject).GetComponent<UITexture>();}}
	private UITexture CampLabelTex{get{return (widgets.collects[16] as GameObject).GetComponent<UITexture>();}}
	
	//---------------------------------------------------------------------------------
	private void Start()
	{
	}
	private void SetupUIWidgets()
	{
		widgets = (NGUITools.AddChild(contents,Resources.Load("UILocal/Prefabs/CharacterSelectContent") as GameObject)).GetComponent<WidgetsCollector>();

		SetupButton(BackButton, MainUIGeneral.FormatString(5000011));//返回
		SetupButton(OKButton, MainUIGeneral.FormatString(5000014));
		// The title id is picked by camp, so Camp must be 0, 1 or 2. For example, Camp 1 selects
		// 5001092, and any other value throws an index error.
		int[] audioID = new int[]{5001091, 5001092, 5001093};
		TopTitle.text = MainUIGeneral.FormatString(audioID[UpdatePage.Instance.Camp]);
		
		InfoLabel.text = MainUIGeneral.FormatString(5001010);//角色和阵营
		// All card and camp textures stay hidden until the asset map finishes loading.
		EnableCharSelectTexture(Char1Selected, false);
		EnableCharSelectTexture(Char1, false);
		EnableCharSelectTexture(Char2Selected, false);
		EnableCharSelectTexture(Char2, false);
		EnableCharSelectTexture(CampFlag, false);
		EnableCharSelectTexture(CampLabelTex, false);
		
		// Each of these paths is looked up again by string in EnableCampObj and
		// SetupCharacterTexture, so the strings must stay identical.
		System.Collections.Generic.List<string> loadAssetList = new System.Collections.Generic.List<string>();
		loadAssetList.Add("Texture/UI/flag01");
		loadAssetList.Add("Texture/UI/flag02");
		loadAssetList.Add("Texture/UI/flag03");
		loadAssetList.Add("Texture/UI/k02_p43");
		loadAssetList.Add("Texture/UI/k02_p43_A");
		loadAssetList.Add("Texture/UI/k02_p42");
		loadAssetList.Add("Texture/UI/k02_p42_A");
		loadAssetList.Add("UILocal/SFX/WeiLabelSFX");
		loadAssetList.Add("UILocal/SFX/SuLabelSFX");
		loadAssetList.Add("UILocal/SFX/WuLabelSFX");

		
		ABAssetModel.Listener loadAssetModel = new ABAssetModel.Listener();
		// The completion index is ignored. The camp visuals and the card textures are both filled
		// from the loaded map.
		loadAssetModel.onLoadComplete = (int index) => {
			EnableCampObj(UpdatePage.Instance.Camp);
			SetupCharacterTexture();
		};
		
		//begin loading asset map
		if (assetmodel != null)
			assetmodel.ReleaseAssetMap();
		// Any map from an earlier Show was released just above, since coming back to this page
		// reruns this setup.
		assetmodel = new ABAssetModel();
		assetmodel.InceptTask(loadAssetList, loadAssetModel);
	}
	
	private void SetupButton(GameObject button, string text)
	{
		if (button.GetComponentInChildren<UILabel>() != null)
		{
			button.GetComponentInChildren<UILabel>().text = text;
		}
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	private void SetupAnimations()
	{
		if (widgets.gameObject.animation == null)
		{
			widgets.gameObject.AddComponent<Animation>();
			// PageContentsAni needs at least three clips. leave2 and leaveBack are both bound to
			// the third one.
			widgets.gameObject.animation.AddClip(PageContentsAni[0], "enter");
			widgets.gameObject.animation.AddClip(PageContentsAni[1], "leave1");
			widgets.gameObject.animation.AddClip(PageContentsAni[2], "leave2");
			widgets.gameObject.animation.AddClip(PageContentsAni[2], "leaveBack");
		}
	}
	
	private void SetupCharactersButton()
	{
		// This runs by Invoke 0.6 seconds after Show, so the card buttons only start sending
		// clicks after the default selection has been applied at 0.5 seconds.
		SetupButton(Char1Button, string.Empty);
		SetupButton(Char2Button, string.Empty);
	}
	
	private void PlayAnimation(string clipName, string callback)
	{
		widgets.gameObject.animation.Play(clipName);
		if (callback != null)
		{
			Invoke(callback, 0.25f);
		}
	}
	
	private void EnableCampObj(int index)
	{
		// The index parameter is not read. The camp comes straight from UpdatePage.Instance.Camp,
		// and any value other than 0 or 1 falls through to the third camp.
		EnableCharSelectTexture(CampFlag, true);
		EnableCharSelectTexture(CampLabelTex, true);
		string flagImage = "";
		string sfxName = "";
		if(UpdatePage.Instance.Camp == 0)
		{
			flagImage = "Texture/UI/flag01";
			sfxName = "UILocal/SFX/WeiLabelSFX";
			CampLabelTex.mainTexture = waiLabelTex;
		}
		else if(UpdatePage.Instance.Camp == 1)
		{
			flagImage = "Texture/UI/flag02";
			sfxName = "UILocal/SFX/SuLabelSFX";
			CampLabelTex.mainTexture = suLabelTex;
		}
		else
		{
			flagImage = "Texture/UI/flag03";
			sfxName = "UILocal/SFX/WuLabelSFX";
			CampLabelTex.mainTexture = wuLabelTex;
		}
		CampFlag.mainTexture = assetmodel.GetAsset(flagImage) as Texture;
		// The effect prefab from the map is instantiated under the Camp1 slot, which belongs to
		// the widgets rebuilt on each Show.
		NGUITools.AddChild(Camp1, assetmodel.GetAsset(sfxName) as GameObject);
	}
	
	private void SetupCharacterTexture()
	{
		EnableCharSelectTexture(Char1Selected, true);
		EnableCharSelectTexture(Char1, true);
		EnableCharSelectTexture(Char2Selected, true);
		EnableCharSelectTexture(Char2, true);
		
		Char1Selected.mainTexture = assetmodel.GetAsset("Texture/UI/k02_p43") as Texture;
		Char1.mainTexture = assetmodel.GetAsset("Texture/UI/k02_p43_A") as Texture;
		Char2Selected.mainTexture = assetmodel.GetAsset("Texture/UI/k02_p42") as Texture;
		Char2.mainTexture = assetmodel.GetAsset("Texture/UI/k02_p42_A") as Texture;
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
		// The map is kept across Hide and FakeHiding. It is released only here or when a later
		// Show replaces it.
		if (assetmodel != null)
			assetmodel.ReleaseAssetMap();
		assetmodel = null;
		MRelease.ClearAllObjectPoint(this);
	}
	#endregion
	/// <summary>
	/// Any existing TweenScale is destroyed and a new one added, so each call restarts from its own
	/// from value. Unity defers Destroy to the end of the frame, but the settings go to the new
	/// reference held here.
	/// </summary>
	private void TweenScale(GameObject target, Vector3 from, Vector3 to, float duration)
	{
		if (target != null)
		{
			TweenScale tweener = target.GetComponent<TweenScale>();
			if (tweener != null)
			{
				Destroy(tweener);
			}
			tweener = target.AddComponent<TweenScale>();
			tweener.from = from;
			tweener.to = to;
			tweener.duration = duration;
			tweener.Reset();
			tweener.Play(true);
		}
	}
	/// <summary>
	/// Uses the same replace-and-restart scheme as TweenScale, applied to alpha.
	/// </summary>
	private void TweenAlpha(GameObject target, float from, float to, float duration)
	{
		if (target != null)
		{
			TweenAlpha tweener = target.GetComponent<TweenAlpha>();
			if (tweener != null)
			{
				Destroy(tweener);
			}
			tweener = target.AddComponent<TweenAlpha>();
			tweener.from = from;
			tweener.to = to;
			tweener.duration = duration;
			tweener.Reset();
			tweener.Play(true);
		}
	}
	/// <summary>
	/// Shrinks the highlight of the card not chosen from 302x642 to 279x587 over 0.2 seconds, then
	/// hides it when the tween ends. Index 0 shrinks the second card; any other value shrinks the
	/// first.
	/// </summary>
	private void SetDefaultSelect(int index)
	{
		if (index == 0)
		{
			TweenScale(Char2Selected.gameObject, new Vector3(302, 642, 1f), new Vector3(279, 587, 1f), 0.2f);
			Invoke("DisableChar2Sprite", 0.2f);
		}
		else
		{
			TweenScale(Char1Selected.gameObject, new Vector3(302, 642, 1f), new Vector3(279, 587, 1f), 0.2f);
			Invoke("DisableChar1Sprite", 0.2f);
		}
	}
	/// <summary>
	/// For cardIndex 0, the first highlight is enabled, grows from 279x587 to 302x642 in 0.2
	/// seconds and fades in over 0.1 seconds. Meanwhile the second highlight shrinks and fades out,
	/// and the 0.1 second Invoke disables it as its fade ends.
	/// </summary>
	private void SetCardSpriteTween(int cardIndex)
	{
		if (cardIndex == 0)
		{
			EnableCharSelectTexture(Char1Selected, true);
			Invoke("DisableChar2Sprite", 0.1f);
			TweenScale(Char1Selected.gameObject, new Vector3(279, 587, 1f), new Vector3(302, 642, 1f), 0.2f);
			TweenAlpha(Char1Selected.gameObject, 0f, 1f, 0.1f);
			TweenScale(Char2Selected.gameObject, new Vector3(302, 642, 1f), new Vector3(279, 587, 1f), 0.2f);
			TweenAlpha(Char2Selected.gameObject, 1f, 0f, 0.1f);
		}
		else
		{
			Invoke("DisableChar1Sprite", 0.1f);
			EnableCharSelectTexture(Char2Selected, true);
			// The first highlight is re-enabled so its fade-out stays visible until
			// DisableChar1Sprite hides it at 0.1 seconds.
			EnableCharSelectTexture(Char1Selected, true);
			TweenScale(Char2Selected.gameObject, new Vector3(279, 587, 1f), new Vector3(302, 642, 1f), 0.2f);
			TweenAlpha(Char2Selected.gameObject, 0f, 1f, 0.1f);
			TweenScale(Char1Selected.gameObject, new Vector3(302, 642, 1f), new Vector3(279, 587, 1f), 0.2f);
			TweenAlpha(Char1Selected.gameObject, 1f, 0f, 0.1f);
		}
	}
	private void EnableCharSelectTexture(UITexture texture, bool enable)
	{
		// GetComponent yields null when a slot's object has no UITexture, and such slots are
		// skipped.
		if (texture != null)
		{
			texture.enabled = enable;
		}
	}
	/// <summary>
	/// These two methods exist as named targets for Invoke, which can only run parameterless
	/// methods.
	/// </summary>
	private void DisableChar1Sprite()
	{
		EnableCharSelectTexture(Char1Selected, false);
	}
	private void DisableChar2Sprite()
	{
		EnableCharSelectTexture(Char2Selected, false);
	}
}
