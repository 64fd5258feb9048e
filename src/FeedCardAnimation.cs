/*
 * Plays the card feeding effect. DisplayAnimation unpacks an ArrayList holding the main card, the
 * material list and a rate, turns the rate into a FeedResult tier by its position in the game
 * settings' feed ratio list, and starts an asynchronous load of that tier's effect prefab. When
 * the load completes, StartDisplay instantiates the prefab, fills its slots with card buttons, and
 * uses Invoke to schedule the sounds and the finish callback at times taken from the tier.
 * OnAnimationFinish advances the course, notifies the listener, restores the bottom buttons and
 * destroys this object, and OnDestroy then releases the loaded assets.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class FeedCardAnimation : CardPageAnimation 
{
	/// <summary>
	/// The tier value is used as an index into sfxNames, sfxTime and the per-card sound intervals
	/// in StartDisplay, so those arrays must keep this order.
	/// </summary>
	enum FeedResult
	{
		Normal = 0,
		Succes,
		VerySucces
	};
	private Game.Card mainCard;
    private List<Game.Card> materials;
	private FeedResult result;
	private ABAssetModel assetModel;
    private string[] sfxNames = new string[]{
        "care_lvup_background",
        "care_lvup_background_big",
        "care_lvup_background_max"
    };

	/// <summary>
	/// Seconds from the start of the display until OnAnimationFinish for each tier. The take-card
	/// and finish sounds play 1.5 s and 1 s earlier, so VerySucces gives 4.2 s, 4.7 s and 5.7 s.
	/// </summary>
	private float[] sfxTime = new float[]{
		2.8f,
		4f,
		5.7f
	};
    private Vector3 centerCBPos = new Vector3(10f, -59f,-1f);
    /// <summary>
    /// Added to the depth of every widget on the main card button so it draws above the effect's
    /// own widgets.
    /// </summary>
    private int depthAdd = 5;

    public FeedCardAnimation()
    {

    }

	void Start () 
	{
	}
	
	public override void DisplayAnimation(object data) 
	{
		Main.Instance.HideBottomButtons(true);
        ArrayList info = (ArrayList)data;

        mainCard = (Game.Card)info[0];
        materials = (List<Game.Card>)info[1];
        float rate = (float)info[2];
		List<float> ratios = CommonData.Instance.GameSettings.GetFeedCardRatio();
		// The rate must exactly equal one of the configured ratios, because IndexOf compares by
		// equality and the position it finds becomes the tier.
		result = (FeedResult)ratios.IndexOf(rate);
		List<string> loads = new List<string>();
		// StartDisplay builds the same path, so the asset is fetched later with this key.
		string name = "UILocal/SFX/" + sfxNames[(int)result];
		loads.Add(name);
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = OnLoadAssetFinish;
        assetModel = new ABAssetModel();
        // Loading is asynchronous, and StartDisplay runs only from OnLoadAssetFinish.
        assetModel.InceptTask(loads,listener);
    }

	void StartDisplay()
	{
		string name = "UILocal/SFX/" + sfxNames[(int)result];
		GameObject target = assetModel.GetAsset(name) as GameObject;
		// The effect is parented to this object, so it is destroyed along with it in
		// OnAnimationFinish.
		GameObject aniObj = NGUITools.AddChild(gameObject,target);
        AddCardButton(aniObj);
		//播放动画
		float[] sounds = new float[]{0.17f,0.33f,0.5f};
		float delay = 0.1f;
        List<Game.Card> cards = new List<Game.Card>();
        for (int i = 0; i < materials.Count; ++i)
        {
            if (materials[i] != null)
            {
                cards.Add(materials[i]);
            }
        }
		// Each non-null material gets one sound. With three cards at Normal, the sounds play at
		// 0.1, 0.27 and 0.44 s.
		for(int i=0;i<cards.Count;++i)
		{
			Invoke("PlaySound",sounds[(int)result] * i + delay);
		}
		Invoke("PlayTakeCardSound",sfxTime[(int)result] - 1.5f);
        Invoke("PlayFinishSound", sfxTime[(int)result] - 1f);
        Invoke("OnAnimationFinish", sfxTime[(int)result]);
	}

    void AddCardButton(GameObject target)
    {
        //添加卡牌按钮
        GameObject cbTargetPref = Resources.Load("UILocal/Prefabs/CardButton") as GameObject;

        GameObject center = target.transform.FindChild("care_show").FindChild("care01").gameObject;
        // Gives care01 its own UIPanel, which then holds the main card button's widgets.
        center.AddComponent<UIPanel>();
        CardButton cb = NGUITools.AddChild(center, cbTargetPref).GetComponent<CardButton>();
        cb.transform.localPosition = centerCBPos;
        cb.isEnabled = false;
        cb.ShowNonLabelButton(
			mainCard, 
			string.Empty, 
			false);

        foreach (UIWidget widget in cb.gameObject.GetComponentsInChildren<UIWidget>())
        {
            widget.depth += depthAdd;
        }

        GameObject food = target.transform.FindChild("care_show").FindChild("care_food").gameObject;
        // Six feed slots in the prefab. Material i goes into slot specName[i], materials past the
        // sixth get no slot, and slots without a material are hidden.
        string[] specName = new string[] { 
			"care02", 
			"care06",
			"care03", 
			"care05", 
			"care04", 
			"care07" };
        // Children of each material button whose widgets are handed to the UIWidgetAnimator added
        // below.
        string[] coverName = new string[] { 
			"CardTexture", 
			"Camp", 
			"Quality", 
			"Weapond" };
        List<Game.Card> cards = new List<Game.Card>();
        // Null entries are dropped so that materials fill the slots in order without gaps.
        for (int i = 0; i < materials.Count; ++i)
        {
            if (materials[i] != null)
            {
                cards.Add(materials[i]);
            }
        }
        for (int i = 0; i < specName.Length; ++i)
        {
            GameObject spec = food.transform.FindChild(specName[i]).gameObject;
            if (i < cards.Count && cards[i] != null)
            {
                cb = NGUITools.AddChild(spec, cbTargetPref).GetComponent<CardButton>();
                cb.gameObject.name = "CardButton";
                cb.isEnabled = false;
                cb.ShowNonLabelButton(
                    cards[i],
                    string.Empty, 
                    false);
                cb.transform.localPosition = new Vector3(0f, 0f, -1f);
                UIWidgetAnimator titleAnim = cb.gameObject.AddComponent<UIWidgetAnimator>();
                titleAnim.Widgets = new UIWidget[coverName.Length];
                for (int j = 0; j < coverName.Length; ++j)
                {
                    cb.transform.FindChild(coverName[j]);
                    titleAnim.Widgets[j] = cb.transform.FindChild(coverName[j]).GetComponent<UIWidget>();
                }
            }
            else
            {
                NGUITools.SetActive(spec, false);
            }
        }
    }

	void PlaySound()
	{
		GameAudioManager.PlayMultiSound("Sound/UI/UI_ponpon");
	}

	void PlayTakeCardSound()
	{
        GameAudioManager.PlayMultiSound("Sound/UI/UI_sucking_card");
	}

    void PlayFinishSound()
    {
        GameAudioManager.PlayMultiSound("Sound/SE/battle_cry");
    }

	void OnAnimationFinish()
	{
		CourseManager.Instance.NextStepForAnimationFinish();
        if (OnFinishAnimation != null)
        {
            OnFinishAnimation(this);
        }
		Main.Instance.HideBottomButtons(false);
        UnityEngine.GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Only one asset is requested, so the index is not needed.
    /// </summary>
    void OnLoadAssetFinish(int index)
    {
        StartDisplay();
    }

    void UnloadAsset()
    {
        assetModel.ReleaseAssetMap();
        assetModel = null;
    }

	/// <summary>
	/// Runs after the Destroy in OnAnimationFinish, freeing the asset map loaded in
	/// DisplayAnimation.
	/// </summary>
	void OnDestroy() 
	{
		UnloadAsset();
		MRelease.ClearAllObjectPoint (this);
    }
}
