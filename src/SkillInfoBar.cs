/*
 * Fills a skill information bar from a card and a skill index. Start adds outlines to the name,
 * level and description labels. ShowSkillInfomation works out the skill's type and level info,
 * then writes the type-prefixed name, level text, description, experience slider and
 * remaining-experience count, using empty texts and the "none" string when there is no card, no
 * info or a level of zero. The slider and remaining count always read skill slot 1, whatever index
 * is passed.
 */
using UnityEngine;
using System;
using Game;
public class SkillInfoBar : MonoBehaviour
{
   public GameObject skillName;
   public GameObject skillLV;
   public GameObject skillDesc;
   public GameObject skillExp;
   public UILabel skillExpTitle;
   public UILabel skillLastTitle;
   public UILabel skillLast;

   private string lvStr = CommonData.Instance.TranslatedString(5000214);

   /// <summary>
   /// Indexed by the SkillType value cast to int, so the entry order must follow that enum's
   /// values.
   /// </summary>
   private int[] skillTypeStrs = {
      5000221,//"{0} アクティブ:"
      5000219,//"{0} パッシブ:"
      5000220,//"{0} 共通:"
      5000225,//アビリティ：
   };

   public string NonSkillStr{
    get {
      return CommonData.Instance.TranslatedString(5000224);//なし
    }
   }
   
    // Unity Start
   void Start()
   {
		AddLabelEffect();      
   }

	void AddLabelEffect()
	{
		if(skillName != null && skillName.GetComponent<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(skillName);
			}
		
		if(skillLV != null && skillLV.GetComponent<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(skillLV);
			}

		if(skillDesc != null && skillDesc.GetComponent<UILabel>() != null){
			MainUIGeneral.AddNomalContentOutline(skillDesc);
			}

	}
   
   /// <summary>
   /// A null card leaves every label and the experience section in its empty state.
   /// </summary>
   public void ShowSkillInfomation(Card card,int skillIndex)
   {
      int typeLabelID = 0;
      SkillType type = SkillType.Active;
      int level = 0;
      SkillLvInfo info = null;

      if (card != null) {
         level = card.GetSkillLevel(skillIndex);
         info = CommonData.Instance.SkillTable.GetLvInfo(card.Info.GetSkillID(skillIndex),level);
         if (card.Info.Type == CardType.Equipment) {
            if (card.Info.IsSkillBook) {
               type = SkillType.SkillBook;
               // Skill books override the level read above: they are always looked up at level 1
               // through the upgrade skill ID.
               level = 1;
               info = CommonData.Instance.SkillTable.GetLvInfo(card.Info.GetUpgradeSkillID(skillIndex),level);
            } else {
               type = SkillType.Passive;
            }
         } else {
            if (info != null) {
               type = (SkillType)info.m_Type;
            } else {
               // Without level info the type comes from the slot: the cast binds before the
               // addition, so index 0 gives enum value 1 and index 1 gives value 2.
               type = (SkillType)skillIndex + 1;
            }
         }
      }
      typeLabelID = skillTypeStrs[(int)type];
      // A level of 0 counts as no skill even when info was found, so the empty branch runs.
      if (info != null && level != 0) {
         if (skillName != null && skillName.GetComponent<UILabel>() != null){
            skillName.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(typeLabelID), CommonData.Instance.TranslatedString(info.m_NameID));
            }
         if (skillLV != null && skillLV.GetComponent<UILabel>() != null) {
            string lvInfo = card.IsSkillMaxLevel(skillIndex) ? CommonData.Instance.TranslatedString(5000215) : level.ToString();
            // The level is blank for skill books, slot 0 or type value 0; otherwise lvStr is
            // followed by the max-level text or the number, e.g. level 3 gives lvStr + "3".
            string text = card.Info.IsSkillBook || skillIndex == 0 || (int)type == 0 ? string.Empty : lvStr + lvInfo;
            skillLV.GetComponent<UILabel>().text = text;
         }
         if (skillDesc != null && skillDesc.GetComponent<UILabel>() != null) {
            // Skill books show the info's second tip text; all other cards show the first.
            int nameID = !card.Info.IsSkillBook ? info.m_TipID1 : info.m_TipID2;
            skillDesc.GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(nameID);
         }
      } else {
         if (skillName != null && skillName.GetComponent<UILabel>() != null){
            skillName.GetComponent<UILabel>().text = string.Format(MainUIGeneral.FormatString(typeLabelID), string.Empty);
            }
			   
         if (skillLV != null && skillLV.GetComponent<UILabel>() != null){
            skillLV.GetComponent<UILabel>().text = string.Empty;
            }
			
         if (skillDesc != null && skillDesc.GetComponent<UILabel>() != null){
            skillDesc.GetComponent<UILabel>().text = NonSkillStr;
            }
      }
      // Equipment, a skill with zero required experience, or one at max level shows a full bar,
      // and the zero check also keeps the division below from dividing by zero; otherwise fill is
      // exp over required, e.g. 30 of 120 gives 0.25.
      if (skillExp != null) {
         if (card == null) {
            skillExp.GetComponent<UISlider>().sliderValue = 0f;
         } else if (card.Info.Type == CardType.Equipment) {
            skillExp.GetComponent<UISlider>().sliderValue = 1.0f;
         } else if (card.GetSkillRequiredExp(1) == 0 || card.GetSkillLevel(1) >= card.GetMaxSkillLevel(1)) {
            //有些不可升级技能
            skillExp.GetComponent<UISlider>().sliderValue = 1.0f;
         } else {        
         	skillExp.GetComponent<UISlider>().sliderValue = (float)card.GetSkillExp(1) / (float)card.GetSkillRequiredExp(1);
            }
      }
      // The remaining experience reads 0 when there is no card, the card is equipment, or the
      // skill is already at max level.
      if (skillLast != null) {
         if (card == null || card.Info.Type == Game.CardType.Equipment) {
            skillLast.text = System.Convert.ToString(0);
         } else if (card.GetSkillLevel(1) >= card.GetMaxSkillLevel(1)) {
            skillLast.text = System.Convert.ToString(0);
         } else {
         	skillLast.text = System.Convert.ToString(card.GetSkillExpToNextLV(1));
            }
      }
	
      if (skillExpTitle != null){
         skillExpTitle.text = CommonData.Instance.TranslatedString(5003011);
         }
		
      if (skillLastTitle != null){
         skillLastTitle.text = CommonData.Instance.TranslatedString(5000175);
         }
   }

}
