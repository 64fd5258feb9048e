/*
 * Builds a popup memo box from a Resources prefab. Show adds it under a parent, positions it and
 * calls Initialize. Initialize sizes the background, lays out one button per ButtonData and one
 * label per text, and turns on a clipped, draggable scroll area when the labels don't fit. Start
 * runs after Initialize and plays the enter clip. A button click plays the leave clip, then runs
 * that button's callback and destroys the box.
 */
using UnityEngine;

public class UIMemoBox : MonoBehaviour 
{
	public UISprite Background;
	public UIImageButton[] Buttons;
	public UIScrollBar ScrollBar;
	public UISprite Spliter;
	public UISprite Shadow;
	public GameObject MemoPanel;
	public GameObject contents;
	public AnimationClip[] battlePageContentsAni;
	
	private UILabel[] _MemoLabels;
	public UILabel[] MemoLabels
	{
		get { return _MemoLabels; }
	}

	public bool HideSpliter
	{
		set { NGUITools.SetActive(Spliter.gameObject, !value); }
	}

	public bool EnterAnim = true;
	public bool LeaveAnim = true;
	
	private int buttonClickIndex = -1;
	private ButtonData[] _btnData;

	public class ButtonData
	{
		public string btnText = string.Empty;
		public System.Action<GameObject> btnCallBack;

		public ButtonData(string btnText, System.Action<GameObject> btnCallBack)
		{
			this.btnText = btnText;
			this.btnCallBack = btnCallBack;
		}
	}
	
	public static UIMemoBox Show(GameObject parent, Vector3 position, Vector2 size, string[] texts, ButtonData[] btnData)
	{
		GameObject insGO = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UIMemoBox") as GameObject);
		UIMemoBox memoBox = insGO.GetComponent<UIMemoBox>();
		memoBox.transform.localPosition = position;
		memoBox.Initialize(size, texts, btnData);
		return memoBox;
	}
	
	void Start()
	{
		if (EnterAnim) 
		{
			PlayAnimation("enter", null);
		}
	}

	/// <summary>
	/// Buttons, btnData and texts must be non-null. Buttons beyond btnData.Length are hidden, and
	/// btnData entries beyond Buttons.Length are ignored.
	/// </summary>
	public void Initialize(Vector2 size, string[] texts, ButtonData[] btnData)
	{
		_btnData = btnData;
	
		SetupAnimations();
		
		Background.transform.localScale = new Vector3(size.x, size.y, 0);
	
		Vector3 btnPos = new Vector3(0, -(size.y/2 - 55), -1);
		// Spacing is size.x divided by the button count, capped at 230. With 3 buttons and a width
		// of 600 that gives 200, and btnI2 of 1 centers the buttons at x -200, 0 and 200. The
		// center comes from Buttons.Length, so two data entries sit at -200 and 0, and a single
		// entry sits at x 0.
		float btnSpcInx = size.x/Buttons.Length > 230? 230 : size.x/Buttons.Length;
		float btnI2 = (Buttons.Length-1)*0.5f;
		for(int i=0; i<Buttons.Length; i++)
		{
			if (i < _btnData.Length)
			{
				Vector3 btnPosTmp = btnPos;
				btnPosTmp.x = _btnData.Length > 1 ? (i-btnI2)*btnSpcInx : btnPosTmp.x;
				Buttons[i].transform.localPosition = btnPosTmp;
				Buttons[i].GetComponentInChildren<UILabel>().text = _btnData[i].btnText;

				MainUIGeneral.AddUIButtonMessage(Buttons[i].gameObject, gameObject, "OnButtonClick", UIButtonMessage.Trigger.OnClick);
				
				if (CourseManager.Instance != null)
				{
					MainUIGeneral.AddCourseButton(Buttons[i].gameObject, "Memo", "button"+i.ToString());
				}
			}
			else
			{
				NGUITools.SetActive(Buttons[i].gameObject, false);
			}
		}
	
		Vector3 textPos = new Vector3(0, size.y/2-30, -2);
		float textSpcInx = 70;
		// Line spacing is size.y divided by the text count, capped at 70. A height of 400 with 3
		// texts starts at y 170 and steps to 100 and 30.
		float textSpacing = size.y/texts.Length > textSpcInx ?  textSpcInx : size.y/texts.Length;
		GameObject memoLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
		_MemoLabels = new UILabel[texts.Length];
		for (int i=0; i<texts.Length; i++)
		{
			_MemoLabels[i] = NGUITools.AddChild(MemoPanel, memoLabelPrefab).GetComponent<UILabel>();
			Vector3 textPosTmp = textPos;
			_MemoLabels[i].pivot = UIWidget.Pivot.Top;
			_MemoLabels[i].lineWidth = System.Convert.ToInt32(size.x) - 50; 
			textPosTmp.y -= i*textSpacing;
			_MemoLabels[i].transform.localPosition = textPosTmp;
			// When there is more than one text, the first label is drawn larger, and the splitter
			// is placed 40 below it.
			_MemoLabels[i].transform.localScale = i > 0 || texts.Length  <= 1 ? new Vector3(26, 26, 1) : new Vector3(30, 30, 1);
			_MemoLabels[i].text = texts[i];
		}
		if (texts.Length > 1)
		{
			Vector3 spLocalScale = Spliter.transform.localScale;
			spLocalScale.x = size.x;
			Spliter.transform.localScale = spLocalScale;
			Vector3 spLocalPos = Spliter.transform.localPosition;
			spLocalPos.x = 0;
			spLocalPos.y = MemoLabels[0].transform.localPosition.y - 40;
			Spliter.transform.localPosition = spLocalPos;
		}
		else
		{
			NGUITools.SetActive(Spliter.gameObject, false);
		}

		//Scroll UI處理
		float visibleHeight = size.y - 30 - 89;
		// visibleHeight leaves out 30 at the top and 89 at the bottom. When the labels' total
		// height is below that, the scroll bar and dragging are switched off.
		float labelPanelHeight = NGUIMath.CalculateRelativeWidgetBounds(MemoPanel.transform).size.y;
		if (visibleHeight > labelPanelHeight)
		{
			//內容不夠長不需要拉捲軸
			NGUITools.SetActive(ScrollBar.gameObject, false);
			//Panel不需要拖拉
			MemoPanel.GetComponent<UIDraggablePanel>().enabled = false;
		}
		else
		{
			NGUITools.SetActive(ScrollBar.gameObject, true);
			
			ScrollBar.transform.localPosition = new Vector3(size.x/2-25, size.y/2-20, 0);
			Vector3 scaleTmp = ScrollBar.background.transform.localScale;
			scaleTmp.y = visibleHeight;
			ScrollBar.background.transform.localScale = scaleTmp;
			
			UIDraggablePanel draggablePanel = MemoPanel.GetComponent<UIDraggablePanel>();
			draggablePanel.enabled = true;
			UIPanel panel = MemoPanel.GetComponent<UIPanel>();
			panel.clipping = UIDrawCall.Clipping.SoftClip;
			// The clip region and the drag collider share one center (y 43) and one size, so a
			// drag anywhere over the visible text scrolls the panel.
			panel.clipRange = new Vector4(0, 43, size.x-20, visibleHeight);
			panel.clipSoftness = new Vector2(20, 20);
			GameObject topCollider = NGUITools.AddChild(MemoPanel.transform.parent.gameObject);
			topCollider.name = "Collider";
			UIDragPanelContents contents = topCollider.AddComponent<UIDragPanelContents>();
			contents.draggablePanel = draggablePanel;
			BoxCollider colliderTmp = NGUITools.AddWidgetCollider(topCollider);
			
			Bounds fulBounds = NGUIMath.CalculateRelativeWidgetBounds(MemoPanel.transform);
			
			colliderTmp.size = new Vector3(size.x-20, visibleHeight, 0);
			colliderTmp.center = new Vector3(0, 43, -1);
		}
		Invoke("TopScrollBar", 0.1f);
		
	}
	
	void TopScrollBar()
	{
		ScrollBar.scrollValue = 0;
	}
	
	void OnButtonClick(GameObject go)
	{        
        // IndexOf gives -1 when the clicked object is not one of Buttons, and OnLeaveComplete then
        // skips the callback.
        buttonClickIndex = System.Array.IndexOf(Buttons, go.GetComponent<UIImageButton>());
		
		// The leave clip is gated by EnterAnim. When it plays, OnLeaveComplete runs 0.25 s later;
		// otherwise it runs at once.
		if (EnterAnim)
		{
			PlayAnimation("leave", "OnLeaveComplete");
		}
		else 
		{
			OnLeaveComplete();
		}
	}
	
	void OnLeaveComplete()
	{
		// The callback runs before the box is destroyed and receives the clicked button's
		// GameObject.
		if (buttonClickIndex != -1 && _btnData[buttonClickIndex].btnCallBack != null)
		{
			_btnData[buttonClickIndex].btnCallBack(Buttons[buttonClickIndex].gameObject);	
		}

		if (this != null) 
		{
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Clips are added only when contents has no Animation yet. In that case battlePageContentsAni
	/// must hold at least two clips: index 0 is used as enter and index 1 as leave.
	/// </summary>
	private void SetupAnimations()
	{
		if(contents.animation == null)
		{
			// Create animation component with sample anime
			contents.AddComponent<Animation>();
			contents.animation.AddClip(battlePageContentsAni[0], "enter");
			contents.animation.AddClip(battlePageContentsAni[1], "leave");
		}
	  
	}
	
	/// <summary>
	/// The callback fires by name after a fixed 0.25 s, whatever the clip's length.
	/// </summary>
	private void PlayAnimation(string clipName, string callback)
	{
		contents.animation.Play(clipName);

		if (callback != null)
		{
			Invoke(callback, 0.25f);
		}
	}
	
	void OnDestroy()
	{
		Background = null;
		_MemoLabels = null;
		Buttons = null;
		ScrollBar = null;
		Spliter = null;
		Shadow = null;
		MemoPanel = null;
		contents = null;
		MRelease.ClearAllObjectPoint(this);
	}
}
