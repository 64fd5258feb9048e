/*
 * Fills one bar from a Reiki: its name, its level, and a description formatted with two values.
 * The skill icon loads asynchronously and is shown only when it arrives. Bars not marked easyBar
 * also show spirit and silver costs for the level. A cost is colored red when the player has less
 * than it.
 */
using UnityEngine;

public class ReikiInfoBar : MonoBehaviour
{
	[SerializeField]
	private bool easyBar;

	private Reiki reiki;

	public UITexture texture;

	public UILabel name;

	public UILabel lv;

	public UILabel describe;

	public UILabel cost;

	public UILabel spirit;

	public UILabel silver;

	public UISprite background;

	public GameObject[] buttons;

	public UISprite[] buttonMarks;

	private ABAssetModel assetmodel;

	public Reiki ReikiInfo
	{
		get{return reiki;}
	}

	// Use this for initialization
	void Start () 
	{
	
	}

	public void Initialize(Reiki reiki)
	{
		this.reiki = reiki;

		Game.SkillLvInfo skillLv = reiki.m_skillLvInfo;

		name.text = MainUIGeneral.FormatString(skillLv.m_NameID);

		lv.text = string.Format(MainUIGeneral.FormatString(5000214) + "{0}", reiki.m_level);

		// Takes the absolute value of the second parameter of the first two functions, so -15
		// becomes 15. Each of those functions needs at least two parameters.
		int[] parameters = new int[2]{Mathf.Abs(skillLv.m_Function[0].parameter[1]), 
			Mathf.Abs(skillLv.m_Function[1].parameter[1])};

		describe.text = string.Format(MainUIGeneral.FormatString(skillLv.m_TipID1), parameters[0], parameters[1]);

		string path = "Texture/skill/" + skillLv.m_IconName;

		// The texture stays hidden until the asset arrives.
		texture.enabled = false;
		assetmodel = new ABAssetModel();
		assetmodel.GetAsset(path, (Object asset)=>
		                    {
			assetmodel = null;
			texture.enabled = true;
			texture.mainTexture = asset as Texture;
			texture.MakePixelPerfect();
			
			float scaleBase = 100.0f;

			// A fixed 100 by 100 scale replaces the size MakePixelPerfect set.
			texture.transform.localScale = new Vector3(scaleBase, scaleBase, 1.0f);

		});

		if(!easyBar)
			SetupNormalBarUnique();
	}

	public void SetupNormalBarUnique()
	{
		// With no charge entry for the level, both costs stay "0".
		Game.ReikiCharge lvCharge = CommonData.Instance.ReikiChargeTable.GetLvCharge(reiki.m_level);

		spirit.text = "0";
		silver.text = "0";

		if(lvCharge != null)
		{
			spirit.text = lvCharge.m_Spirit.ToString();
			silver.text = lvCharge.m_Silver.ToString();

			// The label turns red only when the coins are below the cost, not when they are equal
			// to it.
			if(Game.GameApp.Instance.SelfData.SilverCoin < lvCharge.m_Silver)
			{
				silver.color = Color.red;
			}
			
			if(Game.GameApp.Instance.SelfData.SpiritPower < lvCharge.m_Spirit)
			{
				spirit.color = Color.red;
			}

		}

		cost.text = MainUIGeneral.FormatString(5001711);
	}

	void OnDestroy() 
	{
		MRelease.ClearAllObjectPoint(this);
	}
}
