/*
 * Static helpers shared by UI screens. They attach or replace NGUI button components on a
 * GameObject, apply label outlines, and expose fixed palette colors and UI sound resource paths.
 * They also turn translated strings with "<$t>" markers into string.Format patterns, read the
 * player's card album and card groups from GameApp.Instance.SelfData, and build template cards.
 * The two group calculations walk a card group the same way: ability skills from the card at index
 * 0 and from cards at index 3 onward, plus reiki skills from every card. They then feed those
 * skill/card pairs into a CardDataUpgrade for one target card or into a CalculateAttr for every
 * group position.
 */
using System.Collections.Generic;
using System;

using Game;
using UnityEngine;


public class MainUIGeneral
{
	/// <summary>
	/// Pairs a collected skill level entry with the card that supplies it, so
	/// CalculateGroupsValueAttr can pass both to CalculateAttr.AddSkill.
	/// </summary>
	private class CalculateStruct
	{
		public Card card;
		public SkillLvInfo skillInfo;
		
		public CalculateStruct( Card card, SkillLvInfo skillInfo )
		{
			this.card = card;
			this.skillInfo = skillInfo;
		}
	}
	
	/// <summary>
	/// Gives a label a 1-pixel black outline and does nothing when the object is null or has no
	/// UILabel; AddCardBtnContentOutline below is identical except for its 2-pixel offset.
	/// </summary>
	public static void AddNomalContentOutline(GameObject labelObj) {
		if( labelObj != null && labelObj.GetComponent<UILabel>() != null ) {
			labelObj.GetComponent<UILabel>().effectStyle = UILabel.Effect.Outline;
			labelObj.GetComponent<UILabel>().effectColor = Color.black;
			labelObj.GetComponent<UILabel>().effectDistance = new Vector2(1f,1f);
		}
	}
	
	public static void AddCardBtnContentOutline(GameObject labelObj) {
		if( labelObj != null && labelObj.GetComponent<UILabel>() != null ) {
			labelObj.GetComponent<UILabel>().effectStyle = UILabel.Effect.Outline;
			labelObj.GetComponent<UILabel>().effectColor = Color.black;
			labelObj.GetComponent<UILabel>().effectDistance = new Vector2(2f,2f);
		}
	}

	/// <summary>
	/// Replaces any existing UIButtonMessage with a freshly configured one and returns the button
	/// for chaining. functionName is resolved by name on msgTarget, so renaming the receiving
	/// method breaks the link without a compile error.
	/// </summary>
	public static GameObject AddUIButtonMessage(GameObject button, GameObject msgTarget, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick )
	{
		UIButtonMessage uiButMsg = button.GetComponent<UIButtonMessage>();
		if( uiButMsg != null )
		{
			GameObject.Destroy(uiButMsg);
		}
		
		uiButMsg = button.AddComponent<UIButtonMessage>();
		uiButMsg.trigger = trigger;
		uiButMsg.target = msgTarget;
        uiButMsg.functionName = functionName;
		
		return button;
	}
	
	/// <summary>
	/// Same replace-then-configure pattern as AddUIButtonMessage for the UIButtonMessageEx variant,
	/// except that the trigger has no default and must be passed.
	/// </summary>
	public static GameObject AddUIButtonMessageEx(GameObject button, GameObject msgTarget, string functionName, UIButtonMessageEx.Trigger trigger )
	{
		UIButtonMessageEx uiButMsg = button.GetComponent<UIButtonMessageEx>();
		if( uiButMsg != null )
			GameObject.Destroy(uiButMsg);
		
		uiButMsg = button.AddComponent<UIButtonMessageEx>();
		uiButMsg.target = msgTarget;
        uiButMsg.functionName = functionName;
		uiButMsg.trigger = trigger;
		
		return button;
	}

	/// <summary>
	/// Removes any existing DoubleClickPreventer and returns the newly added component rather than
	/// the button, so callers can configure it further.
	/// </summary>
	public static DoubleClickPreventer AddDoubleClickPreventer( GameObject button )
    {
        DoubleClickPreventer dcp = button.GetComponent<DoubleClickPreventer>();

        if (dcp != null)
        {
            GameObject.Destroy(dcp);
        }

        dcp = button.AddComponent<DoubleClickPreventer>();

        return dcp;
    }
	
	
	/// <summary>
	/// Attaches a new CourseButton tagged with the given category and number, replacing any
	/// existing one; NotificationConfig passes the category "NotifyConfig" with a different number
	/// per button.
	/// </summary>
	public static GameObject AddCourseButton(GameObject button, string catagory, string number ) 
	{
		
		CourseButton courseButton = button.GetComponent<CourseButton>();

        if (courseButton != null)
        {
            GameObject.Destroy(courseButton);
        }
		
		courseButton = button.AddComponent<CourseButton>();
		
		courseButton.catagory = catagory;
		courseButton.number = number; 
		
		return button;
	}
	
	/// <summary>
	/// Sets clipName as the button's click sound: the default UIButtonSound and any earlier
	/// UIButtonSoundPlayer are both removed before a new player is added with its trigger fixed to
	/// OnClick.
	/// </summary>
	public static GameObject AddUIButtonSoundPlayer(GameObject button, string clipName)
	{
		//destroy origin button sound
		UIButtonSound buttonSound = button.GetComponent<UIButtonSound>();
		if(buttonSound != null)
		{
			GameObject.Destroy(buttonSound);
		}
			
		//destroy the button sound player if it is already added.
		UIButtonSoundPlayer uiButtonSound = button.GetComponent<UIButtonSoundPlayer>();
		
		if( uiButtonSound != null )
		{
			GameObject.Destroy(uiButtonSound);
		}
		
		
		uiButtonSound = button.AddComponent<UIButtonSoundPlayer>();
		uiButtonSound.trigger = UIButtonSoundPlayer.Trigger.OnClick;
		uiButtonSound.clipName = clipName;
			
		return button;
	}

	/// <summary>
	/// Copies the album's values into a new list, so callers may sort or edit the result without
	/// touching SelfData.CardAlbum.
	/// </summary>
	public static List<Card> GetCardAlbumList()
	{
		List<Card> cardList = new List<Card>();
		cardList.AddRange(GameApp.Instance.SelfData.CardAlbum.Values);
		
		return cardList;
	}

	/// <summary>
	/// Builds a list of groups that mirrors SelfData.CardGroupList slot by slot, turning each
	/// stored card ID into a Card through FindCard.
	/// </summary>
	public static List<List<Card>> GetGroupCardList()
	{
		List<List<Card>> cardList = new List<List<Card>>();
		
		List<List<string>> serverData = GameApp.Instance.SelfData.CardGroupList;
		
		for( int groupIndex = 0; groupIndex < serverData.Count; groupIndex++ )
		{
			cardList.Add(new List<Card>());
			
			for( int slotIndex = 0; slotIndex < serverData[groupIndex].Count; slotIndex++ )
			{
				// An empty ID marks an empty slot, and a null is added instead of skipping it so
				// slot positions stay aligned; for example, IDs ["a", "", "b"] give [cardA, null,
				// cardB].
				if( serverData[groupIndex][slotIndex] == string.Empty )
				{
					cardList[groupIndex].Add(null);
				}
				else
				{
					Card card = GameApp.Instance.SelfData.FindCard( serverData[groupIndex][slotIndex] );
					cardList[groupIndex].Add( card );
				}
			}
		}

        return cardList;
	}
	
	/// <summary>
	/// Builds a template card from the static card table with level 1, every skill level set to 1,
	/// and the fixed ID "-1" in place of an ID from SelfData.
	/// </summary>
	public static Card GenerateDefaultCard( int cardID )
	{
		Card card = new Card();
		card.Info = CommonData.Instance.FindCardInfo(cardID);
		
		card.Level = 1;
		
		for( int i = 0; i < card.SkillLevelList.Length; i++ )
		{
			card.SkillLevelList[i] = 1;
		}
		
		card.ID = "-1";
		
		return card;
	}
	
	/// <summary>
	/// Same as the one-argument overload except that isMaxLV chooses Info.MaxLevel instead of 1 for
	/// the card level; skill levels still start at 1.
	/// </summary>
	public static Card GenerateDefaultCard( int cardID, bool isMaxLV )
	{
		Card card = new Card();
		card.Info = CommonData.Instance.FindCardInfo(cardID);
		
		card.Level = isMaxLV ? card.Info.MaxLevel : 1;
		
		for( int i = 0; i < card.SkillLevelList.Length; i++ )
		{
			card.SkillLevelList[i] = 1;
		}
		
		card.ID = "-1";
		
		return card;
	}
	
	/// <summary>
	/// The palette colors below are written as 0-255 channel values divided by 255, because Unity's
	/// Color takes 0-1 floats, and alpha defaults to 1. For example, ContentColor is RGB 130, 207,
	/// 255.
	/// </summary>
	public static Color ContentColor
	{
		get
		{	
			Color color = new Color(130f/255f, 207f/255f, 1f);
			return color;
		}
	}
	
	public static Color ContentTitleColor
	{
		get
		{
			Color color = new Color(1f, 1f, 1f);
			return color;
		}
	}
	
	public static Color SkillInfoColor
	{
		get
		{
			Color color = new Color( 125f/255f, 273f/255f, 244f/255f );
			return color;
		}
	}
	
	public static Color TitleColor
	{
		get
		{
			Color color = new Color(214f/255f, 230f/255f, 1f);
			return color;
		}
	}
	
	public static Color SubTitleColor
	{
		get
		{
			Color color = new Color(236f/255f, 210f/255f, 39f/255f);
			return color;
		}
	}
	
	public static Color WarningColor
	{
		get
		{
			Color color = new Color( 254f/255f, 1f/255f, 3f/255f );
			return color;
		}
	}
	
	public static Color ValueableColor
	{
		get
		{
			Color color = new Color(23f/255f,115f/255f,44f/255f );
			return color;
		}
	}
	
	public static Color RemoveColor
	{
		get
		{
			Color color = new Color( 253f/255f, 253f/255f, 2.75f );
			return color;
		}
	}
	
	public static Color ButtonColor
	{
		get
		{
			Color color = new Color( 162f/255f, 244f/255f, 254f/255f );
			return color;
		}
	}
	
	public static Color NormalBtnColor
	{
		get 
		{
			Color color = new Color( 1f, 1f, 1f);
			return color;
		}
	}
	
	public static Color RewardInfoColor
	{
		get
		{
			Color color = new Color( 141f/255f, 187f/255f, 159f/255f);
			return color;
		}
	}
	
	public static Color InputInfoColor
	{
		get
		{
			Color color = new Color(253f/255f, 241f/255f, 137f/255f);
			return color;
		}
	}
	
	public static Color InputConfirmColor
	{
		get
		{
			Color color = new Color(141f/255f, 141f/255f, 141f/255f);
			return color;
		}
	}
	
	public static Color UsingLabelColor
	{
		get
		{
			Color color = new Color(255f/255f, 102f/255f, 0f/255f);
			return color;
		}
	}
	
	/// <summary>
	/// Resource paths of UI sound clips, passed to AddUIButtonSoundPlayer or
	/// GameAudioManager.PlaySound.
	/// </summary>
	public static string SoundAgree
	{
		get
		{
			return "Sound/UI/UI_agree";
		}
	}
	
	public static string SoundCancel
	{
		get
		{
			return "Sound/UI/UI_cancel";
		}
	}
	
	public static string SoundQuest
	{
		get
		{
			return "Sound/UI/UI_quest";
		}
	}
	
	/// <summary>
	/// Looks up a translated string by ID and converts its markers the same way
	/// FormatString(string) does.
	/// </summary>
	public static string FormatString( int i ) {
        string str = CommonData.Instance.TranslatedString(i);

        return FormatString(str);
	}
	
	/// <summary>
	/// Same conversion as FormatString(string), applied to the string from TranslatedLocalString
	/// instead of TranslatedString.
	/// </summary>
	public static string FormatStringL( int i ) {
		string[] strArray = CommonData.Instance.TranslatedLocalString( i ).Split(new string[]{"<$t>"}, StringSplitOptions.None);
		
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
		
		strBuilder.Append( strArray[0] );
		
		for( int index = 1; index < strArray.Length; index++ )
		{
			strBuilder.Append('{');
			strBuilder.Append(index-1);
			strBuilder.Append('}');
			strBuilder.Append( strArray[index] );
		}
		
		return strBuilder.ToString().Replace("<br>", "\n");
	}
	
	/// <summary>
	/// Turns each "&lt;$t&gt;" marker into the next composite-format placeholder and each
	/// "&lt;br&gt;" into a newline, so the result can go straight to string.Format. For example,
	/// "Lv &lt;$t&gt; of &lt;$t&gt;&lt;br&gt;" splits into ["Lv ", " of ", "&lt;br&gt;"] and
	/// becomes "Lv {0} of {1}\n". Text without markers comes back unchanged apart from line breaks.
	/// </summary>
	public static string FormatString( string str ) {
		// StringSplitOptions.None keeps empty pieces, so leading or adjacent markers each still
		// get their own placeholder number.
		string[] strArray = str.Split(new string[]{"<$t>"}, StringSplitOptions.None);
		
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
		
		strBuilder.Append( strArray[0] );
		
		for( int index = 1; index < strArray.Length; index++ )
		{
			// Placeholder numbers count from 0 because piece 0 is the text before the first
			// marker.
			strBuilder.Append('{');
			strBuilder.Append(index-1);
			strBuilder.Append('}');
			strBuilder.Append( strArray[index] );
		}
		
		return strBuilder.ToString().Replace("<br>", "\n");
	}

	/// <summary>
	/// Collects every skill that applies to the group, each paired with the card that supplies it,
	/// and adds targetCard's computed upgrade for each to one CardDataUpgrade. A null targetCard
	/// yields an empty result, and group[0] must hold a card.
	/// </summary>
	public static CardDataUpgrade CaculateGroupCardUpgrade( Card targetCard, List<Card> group )
	{
		CardDataUpgrade dataUpgrade = new CardDataUpgrade();
		
		// skillInfoList and baseCardList are parallel, so entry i of each belongs together and
		// every Add to one must be matched by an Add to the other.
		List<SkillLvInfo> skillInfoList = new List<SkillLvInfo>();
		List<Card> baseCardList = new List<Card>();
		
		if( targetCard == null )
		{
			Debug.LogWarning("Caculate Group Card Upgrade has null target card!!");
			return dataUpgrade;
		}
		
		// Ability skills of the card at index 0, looked up at that card's current skill levels.
		for( int i = 0; i < group[0].SkillLevelList.Length; i++ )
		{
			SkillLvInfo skillInfo = CommonData.Instance.SkillTable.GetLvInfo(group[0].Info.GetSkillID(i), group[0].GetSkillLevel(i));

			if( skillInfo != null && skillInfo.m_Type == SkillLvInfo.SkillType.Ability )
			{
				skillInfoList.Add(skillInfo);
				baseCardList.Add(group[0]);
			}
		}
		
		// Ability skills come only from index 0 and from index 3 onward; cards at indexes 1 and 2
		// contribute nothing here but still supply reiki skills in the next loop.
		for( int index = 3; index < group.Count; index++ )
		{
			Card card = group[index];
			
			if( card != null )
			{
				for( int i = 0; i < card.SkillLevelList.Length; i++ )
				{
					SkillLvInfo skillInfo = CommonData.Instance.SkillTable.GetLvInfo(card.Info.GetSkillID(i), card.GetSkillLevel(i));

					if( skillInfo != null && skillInfo.m_Type == SkillLvInfo.SkillType.Ability )
					{
						skillInfoList.Add(skillInfo);
						baseCardList.Add(card);
					}
				}
			}
		}

		//reiki skill
		for( int i = 0; i < group.Count; ++i )
		{
			var card = group[i];
			if( card == null )
				continue;

			var reikiList = card.ReikiList;
			for( int reikiIndex = 0; reikiIndex < reikiList.Length; ++reikiIndex )
			{
				var reiki = reikiList[reikiIndex];
				// Empty reiki slots, entries without skill info, and skill info whose type is not
				// Reiki are all skipped.
				if( reiki == null )
					continue;

				var skillLvInfo = reiki.m_skillLvInfo;
				if( skillLvInfo == null )
					continue;

				if( skillLvInfo.m_Type != SkillLvInfo.SkillType.Reiki )
					continue;

				skillInfoList.Add(skillLvInfo);
				baseCardList.Add(card);
			}
		}
		
		for( int i = 0; i < skillInfoList.Count; i++ )
		{
			// Every collected pair is evaluated with CoditionType.AllPass.
			dataUpgrade.Add(targetCard.CaculateSkillUpdrade(skillInfoList[i], baseCardList[i], SkillLvInfo.CoditionType.AllPass));
		}
		
		return dataUpgrade;	
	}
	
	
	/// <summary>
	/// Returns one attribute set per group position, index-aligned with groupCards. Skills are
	/// gathered from the same three sources as in CaculateGroupCardUpgrade, and a single
	/// CalculateAttr created from the whole group is shared by all target positions.
	/// </summary>
	public static CalculateAttr.Attr[] CalculateGroupsValueAttr( List<Card> groupCards )
	{
		CalculateAttr.Attr[] attrArray = new CalculateAttr.Attr[groupCards.Count];
		CalculateAttr attr = CalculateAttr.Create(groupCards.ToArray());
		
		List<CalculateStruct> calculateStructList = new List<CalculateStruct>();
		
		// Group Base Card
		for( int i = 0; i < groupCards[0].SkillLevelList.Length; i++ )
		{
			SkillLvInfo skillInfo = CommonData.Instance.SkillTable.GetLvInfo(groupCards[0].Info.GetSkillID(i), groupCards[0].GetSkillLevel(i));
			
			if( skillInfo != null && skillInfo.m_Type == SkillLvInfo.SkillType.Ability )
			{
				calculateStructList.Add( new CalculateStruct(groupCards[0], skillInfo) );
			}
		}
		
		// Group Assist Card
		for( int index = 3; index < groupCards.Count; index++ )
		{
			Card card = groupCards[index];
			
			if( card != null )
			{
				for( int i = 0; i < card.SkillLevelList.Length; i++ )
				{
					SkillLvInfo skillInfo = CommonData.Instance.SkillTable.GetLvInfo(card.Info.GetSkillID(i), card.GetSkillLevel(i));
					
					if( skillInfo != null && skillInfo.m_Type == SkillLvInfo.SkillType.Ability )
					{
						calculateStructList.Add( new CalculateStruct(card, skillInfo) );
					}
				}
			}
		}

		// Group Reiki
		for( int i = 0; i < groupCards.Count; ++i )
		{
			var card = groupCards[i];
			if( card == null )
				continue;

			for( int reikiIndex = 0; reikiIndex < card.ReikiList.Length; ++reikiIndex )
			{
				if( card.ReikiList[reikiIndex] == null )
					continue;

				// As in CaculateGroupCardUpgrade, only reiki entries with skill info of type Reiki
				// are added.
				SkillLvInfo reikiSkillInfo = card.ReikiList[reikiIndex].m_skillLvInfo;
				if( reikiSkillInfo == null || reikiSkillInfo.m_Type != SkillLvInfo.SkillType.Reiki )
					continue;

				calculateStructList.Add( new CalculateStruct(card, reikiSkillInfo) );
			}
		}
		
		// For each target position i, every collected skill is applied with i as the target before
		// GetAttr(i) is read; for example, 6 cards and 4 collected skills mean 24 AddSkill calls.
		for( int i = 0; i < groupCards.Count; i++ ) 
		{
			for( int index = 0; index < calculateStructList.Count; index++ )
			{
				attr.AddSkill( calculateStructList[index].skillInfo, calculateStructList[index].card, i, SkillLvInfo.CoditionType.AllPass );
			}
			
			attrArray[i] = attr.GetAttr(i);
		}
		
		return attrArray;
	}
	
}
