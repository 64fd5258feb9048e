/*
 * Shows the player's card team groups as a horizontal strip that can be stepped through with arrow
 * buttons or by dragging. Initialize builds one UITeamGroup per entry in
 * SelfData.CardGroupDataList, teamWidth apart inside aniGroup, and jumps aniGroup to the saved
 * CurrentGroupID. Setting CurrentGroup is the single path for a change: it saves the index to
 * player data, tweens aniGroup, shows or hides the arrows at the ends and raises OnGroupChanged.
 * Drag and press messages from the team groups move aniGroup directly, and on release it snaps to
 * a neighbour or back. Icon clicks reach OnIconClicked only while the strip is at rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleGroupSelector : MonoBehaviour
	{
	//主体
	public GameObject aniGroup;
	
	//显示类型，选择显示常规小队还是活动小队
	public List<GameObject> teamGroup;
	
	//左按钮
	public GameObject leftBtn;
	
	//右按钮
	public GameObject rightBtn;
	
	//内部管理
	List<UITeamGroup> teamGroups;
	
	/// <summary>
	/// Null until Initialize has run AddGroupsToAniGroup.
	/// </summary>
	public List<UITeamGroup> TeamGroups
		{ get { return teamGroups; } }

	//对外显示操作类型
	public int teamGroupType;

	//需要显示活动卡片
	bool isDisplayEquiCard;
	
	//当前队组
	int currentGroup;

	//选中队组监听
	public GroupChanged OnGroupChanged;
	
	//点选监听
	public IconClicked[] OnIconClicked = new IconClicked[3];
	
	//单个队组宽度
	float teamWidth = 500;
	
	public int CurrentGroup
		{
		get { return currentGroup; }
		set
			{
			currentGroup = value;
			
			Game.GameApp.Instance.SelfData.CurrentGroupID = currentGroup;
			
			//动画开始
			AnimateTo(currentGroup);
			
			//按钮处理
			
			//不能左移
			if (currentGroup == 0)
				{
				leftBtn.SetActive(false);
				}
			else
				{
				leftBtn.SetActive(true);
				}
			
			//不能右移
			if (currentGroup == Game.GameApp.Instance.SelfData.CardGroupList.Count - 1)
				{
				rightBtn.SetActive(false);
				}
			else
				{
				rightBtn.SetActive(true);
				}
			
			OnGroupChanged(currentGroup);
			}
		}

	public bool IsDisplayEquiCard
		{
		set
			{
			isDisplayEquiCard = value;
			}
		}
	
	public static BattleGroupSelector Show(GameObject parent, Vector3 localPosition)
		{
		var game = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/GroupSelect") as GameObject);
		var bs = game.GetComponent<BattleGroupSelector>();
		bs.transform.localPosition = localPosition;
		
		// Run right after instantiation, so teams exist before Unity calls Start.
		bs.Initialize();
		
		return bs;
		}
	
	public static BattleGroupSelector Show(GameObject parent, Vector3 localPosition, int teamGroupType)
		{
		var game = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/GroupSelect") as GameObject);
		var bs = game.GetComponent<BattleGroupSelector>();
		bs.transform.localPosition = localPosition;
		
		// Must be set before Initialize, because AddGroupsToAniGroup uses it to choose the team
		// prefab.
		bs.teamGroupType = teamGroupType;
		
		bs.Initialize();
		
		return bs;
		}

	void Start()
		{
		//开始跳到记录的位置
		CurrentGroup = Game.GameApp.Instance.SelfData.CurrentGroupID;
		}
	
	public void Initialize()
		{
		//设置箭头
		SetupArrows();
		
		//添加队组
		AddGroupsToAniGroup();
		
		//移动到上一次选择的位置
		aniGroup.transform.localPosition = new Vector3(-teamWidth * Game.GameApp.Instance.SelfData.CurrentGroupID, 0, 0);
		
		var sp = gameObject.AddComponent<CourseScrollPanel>();
		sp.catagory = "GroupSelector";
		sp.name = "ScrollPanel";
		}
	
	void SetupArrows()
		{
		MainUIGeneral.AddUIButtonMessage(leftBtn, gameObject, "PrevGroup", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(leftBtn, "battlegroupselect", "prev");
		MainUIGeneral.AddUIButtonSoundPlayer(leftBtn, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(leftBtn);

		MainUIGeneral.AddUIButtonMessage(rightBtn, gameObject, "NextGroup", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(rightBtn, "battlegroupselect", "next");
		MainUIGeneral.AddUIButtonSoundPlayer(rightBtn, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(rightBtn);
		}
	
	void AddGroupsToAniGroup()
		{
		var playerData = Game.GameApp.Instance.SelfData;
		var groups = playerData.CardGroupDataList;
		
		teamGroups = new List<UITeamGroup>();
		
		for (var i = 0; i < groups.Count; i++)
			{
			// Each team sends its click, drag and press messages to this object, which is where
			// TeamClicked1–3, OnDrag and OnPress are received.
			var team = NGUITools.AddChild(aniGroup, teamGroup[teamGroupType]).GetComponent<UITeamGroup>();
			team.catagory = "BattleGroup" + i;
			team.transform.localPosition = new Vector3(teamWidth * i, 0, 0);
			team.TeamCards = groups[i];
			
			team.btnFunctionTarget = gameObject;
			for (var j = 1; j <= 3; j++)
				team.memberClicked[j - 1] = "TeamClicked" + j;
			team.memberDragged = "OnDrag";
			team.memberPressed = "OnPress";
			
			team.IsDisplayEquiCard = isDisplayEquiCard;
			teamGroups.Add(team);
			}
		}
	
	//弹出前一队组
	public void PrevGroup()
		{
		// 課程的下一步驟
		CourseManager.Instance.NextStep(leftBtn.GetComponent<CourseButton>());
		
		CurrentGroup--;
		}
	
	//弹出后一队组
	public void NextGroup()
		{
		// 課程的下一步驟
		CourseManager.Instance.NextStep(rightBtn.GetComponent<CourseButton>());
		
		CurrentGroup++;
		}
	
	//刷新队组成员
	public void UpdateGroupMember()
		{
		// Overwrites the cards of the existing team objects in place rather than rebuilding them.
		if (teamGroups != null)
			{
			var playerData = Game.GameApp.Instance.SelfData;
			var groups = playerData.CardGroupDataList;
			for (int i = 0; i < groups.Count; i++)
				teamGroups[i].TeamCards = groups[i];
			}
		}
	
	void AnimateTo(int i)
		{
		// Moves aniGroup over 0.5 s so that team i ends up at the origin.
		iTween.MoveTo(aniGroup,
						iTween.Hash(
								"position", new Vector3(-teamWidth * i, 0, 0),
								"isLocal", true,
								"easeType", iTween.EaseType.easeOutExpo,
								"time", 0.5f
						)
				);
		}

	void OnPress(bool isDown)
		{
		if (isDown)
			{
			}
		else
			{
			if (onDragging)
				{
				// A release more than 125 units (teamWidth / 4) to the right goes back one group,
				// and more than 125 to the left goes forward one; anything shorter, or a drag past
				// either end, springs back to the current group.
				if (draggedDist.x > teamWidth / 4 && currentGroup != 0)
					{
					//左移
					PrevGroup();
					}
				else if (draggedDist.x < -teamWidth / 4 && currentGroup != Game.GameApp.Instance.SelfData.CardGroupList.Count - 1)
					{
					//右移
					NextGroup();
					}
				else
					{
					//回归原位
					AnimateTo(currentGroup);
					}
				}
			
			// Cleared on release so the next drag starts its distance over from its first delta.
			onDragging = false;
			}
		}

	//拖动情况
	bool onDragging;
	Vector2 draggedDist;

	void OnDrag(Vector2 delta)
		{
		// The first delta of a gesture replaces the leftover distance from the previous drag
		// instead of adding to it.
		if (!onDragging)
			draggedDist = delta;
		else
			draggedDist += delta;
		aniGroup.transform.localPosition = new Vector3(-teamWidth * currentGroup + draggedDist.x, 0, 0);
		
		onDragging = true;
		}

	bool IsDragging()
		{
		// True while aniGroup is more than 1 unit from its rest position, which also covers the
		// 0.5 s tween after any group change, so icon clicks are dropped during animation as well
		// as during drags.
		return Mathf.Abs(aniGroup.transform.localPosition.x - (-teamWidth * currentGroup)) > 1;
		}
	
	//点队组的Icon
	void TeamClicked1(GameObject src)
		{
		//拖动情况下不出发teamClicked，是因为在拖动时，pressed和clicked事件都有响应，设置这个变量以避免冲突
		if (!IsDragging() && OnIconClicked[0] != null)
			OnIconClicked[0](src);
		}
	void TeamClicked2(GameObject src)
		{
		if (!IsDragging() && OnIconClicked[1] != null)
			OnIconClicked[1](src);
		}
	void TeamClicked3(GameObject src)
		{
		if (!IsDragging() && OnIconClicked[2] != null)
			OnIconClicked[2](src);
		}
	
	void OnDestroy()
		{
		MRelease.ClearAllObjectPoint(this);
		}
	
	//选中队组的delegate
	public delegate void GroupChanged(int newGroup);
	
	//点选Icon的delegate
	public delegate void IconClicked(GameObject src);
	}
