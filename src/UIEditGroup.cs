/*
 * Shows the group editor as a page by instantiating the EditGroupManager prefab under the top
 * page's panel. It hands the editor a group index and an arena flag, and gives it a leave callback
 * that pops this page off the page manager. Hide destroys the instance so the next Show builds a
 * fresh one. Initialize must run before any leave, since ShowTopPage uses the stored manager.
 */
using Game;
using UnityEngine;

public class UIEditGroup : UIPageManager.UIPage 
{	
    int _currentGroup;
    public int CurrentGroup {
        get { return this._currentGroup; }
        set {
            this._currentGroup = value;
        }
    }

    public override string Name { get { return "UIEditGroup"; } }
    public override UIPanel PagePanel { get { return this.editGroup.GetComponent<UIPanel>(); } }
	
	UIPageManager mainPageManager;
	GameObject editGroup;
	
	void Start () 
	{
	}

    public override void Show( UIPageManager.UIPage topPage ) 
	{	
        // A second Show while the editor exists does nothing. Hide nulls the field to allow a
        // rebuild.
        if ( this.editGroup != null ) {
            return;
        }
        
        // True when the top page is an ArenaGroupPage, which then edits Common.ArenaGroupIndex
        // instead of the player's current group.
        bool arena = topPage as ArenaGroupPage;
        
        this.CurrentGroup = arena ? Common.ArenaGroupIndex : GameApp.Instance.SelfData.CurrentGroupID;
        
        GameObject editGroupManager = Resources.Load ( "UILocal/Prefabs/EditGroupManager" ) as GameObject;
        this.editGroup = NGUITools.AddChild ( topPage.PagePanel.gameObject, editGroupManager );
        EditGroupManager manager = this.editGroup.GetComponent<EditGroupManager>();
        manager.CurrentGroup = this.CurrentGroup;
        manager.OnEditGroupLeaveFinish = ShowTopPage;
        manager.arena = arena;
	}
	
	public override void Hide( )
	{
		if ( this.editGroup != null ) 
		{
            GameObject.DestroyImmediate ( this.editGroup );
			this.editGroup = null;
		}
	}
	
	public override void Initialize ( UIPageManager manager ) 
	{
		this.mainPageManager = manager;
	}
	
	void ShowTopPage ( ) 
	{
		this.mainPageManager.PopPage();
	}
}
