/*
 * Steps a tutorial HUD through fixed button layouts, one layout per NextStep call; TutorialMode is
 * a plain flag that this class never reads.
 */
using UnityEngine;

public class ABFTutorialMode : MonoBehaviour {

	private bool _bTutorialMode = false;
	private int _iStep = -1;
	
	public GameObject _HUD_LevelOption;
	public GameObject _Btn1_NormalAttack; 
	public GameObject _Btn2_Dodge; 
	public GameObject _Btn3_MainSkill; 
	public GameObject _HUD_ChangeBtn; 

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint( this );
	}

	public bool TutorialMode
	{
		get{ return _bTutorialMode; }
		set{ _bTutorialMode = value; }
	}
	
	/// <summary>
	/// _iStep starts at -1, so the first call shows step 0. Steps 0-1 hide everything, 2-3 show
	/// only attack, 4 only the main skill, 5 attack, dodge and skill, 6-7 add the change button,
	/// and any later step leaves the HUD as it is.
	/// </summary>
	public void NextStep()
	{
		++_iStep;
		switch( _iStep )
		{
		case 0: case 1:
			_HUD_LevelOption.SetActive( false );
			_Btn1_NormalAttack.SetActive( false ); 
			_Btn2_Dodge.SetActive( false ); 
			_Btn3_MainSkill.SetActive( false ); 
			_HUD_ChangeBtn.SetActive( false ); 
			break;
		case 2: case 3:
			_HUD_LevelOption.SetActive( false );
			_Btn1_NormalAttack.SetActive( true ); 
			_Btn2_Dodge.SetActive( false ); 
			_Btn3_MainSkill.SetActive( false ); 
			_HUD_ChangeBtn.SetActive( false ); 
			break;
		case 4: 
			_HUD_LevelOption.SetActive( false );
			_Btn1_NormalAttack.SetActive( false ); 
			_Btn2_Dodge.SetActive( false ); 
			_Btn3_MainSkill.SetActive( true ); 
			_HUD_ChangeBtn.SetActive( false ); 
			break;
		case 5:
			_HUD_LevelOption.SetActive( false );
			_Btn1_NormalAttack.SetActive( true ); 
			_Btn2_Dodge.SetActive( true ); 
			_Btn3_MainSkill.SetActive( true ); 
			_HUD_ChangeBtn.SetActive( false ); 
			break;
		case 6: case 7:
			_HUD_LevelOption.SetActive( false );
			_Btn1_NormalAttack.SetActive( true ); 
			_Btn2_Dodge.SetActive( true ); 
			_Btn3_MainSkill.SetActive( true ); 
			_HUD_ChangeBtn.SetActive( true ); 
			break;
		}
	}
}
