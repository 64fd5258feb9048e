/*
 * Wraps the battle result screen as a page in the page manager's stack. Show instantiates the
 * result prefab under the current top page's panel, disables the bottom buttons and hooks
 * OnPageLeave. OnPageLeave pops this page, re-enables the buttons, and then pushes either the
 * battle page or the intro page. Hide destroys the prefab instance.
 */
using UnityEngine;
using Game;

//////////////////////////////////////////////////////////////////////////
// FUNCTION: Battle Result Page UI Manager
public class UIBattleResult : UIPageManager.UIPage {
			
	public override string Name {
		get { return "UIBattleResult"; }
	}
	
	public override UIPanel PagePanel {
		get { return battleResult.GetComponent<UIPanel>(); }
	}
	
	private UIPageManager mainPageManager;
	private GameObject battleResult;

    private void Start()
    {
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // A second Show while the result is already built does nothing.
        if (battleResult != null) { return; }

        // Reads the battle instance stored across scenes under the key BattleInstance.
        Game.Instance battleInstance = (Game.Instance)CrossSceneDataModel.Instance.objectTable["BattleInstance"];
        if (battleInstance != null)
        {
            LevelInfo li = CommonData.Instance.LevelTable.FindLevelInfo(battleInstance.m_InfoID);
        }

        Main.Instance.DisabelBottomButton(true);

        GameObject battleResultAsset = Resources.Load("UILocal/Prefabs/BattleResultManager") as GameObject;
        battleResult = NGUITools.AddChild(topPage.PagePanel.gameObject, battleResultAsset);

        battleResult.GetComponent<BattleResultManager>().OnPageLeaveFunction = OnPageLeave;
    }

	public override void Hide(){
		if(battleResult != null)
		{
			Object.DestroyImmediate(battleResult);
		}
	}
	public override void Initialize(UIPageManager manager){
		mainPageManager = manager;
	}
	
	private void OnPageLeave(){
		mainPageManager.PopPage();		
		Main.Instance.DisabelBottomButton(false); // Set ui page back to normal display

		// The battle page is pushed when bulletins are not dirty or training is enabled; otherwise
		// the intro page is shown.
		if(Game.GameApp.Instance.ActivityData.BulletinsDirty == false ||
		   (CourseManager.Instance != null && CourseManager.Instance.TrainingEnable == true)
		  ){
		    mainPageManager.PushPage("BattlePage");
		}else{
			Main.Instance.IntroPage();				 
		}	     	
	}
}
