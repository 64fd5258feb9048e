/*
 * Builds a two-pane server picker. Servers from LoginPage.serverList are bucketed by their group
 * number into server. The left TouchScrollPanel pages through the sorted group numbers five at a
 * time, and the right one pages through the servers of the chosen group eight at a time. Start
 * fills the dictionary, labels the shortcut button for the previous server, creates the arrow
 * buttons and both panels, and then binds data. Clicking a group rebinds the list; clicking a
 * server or the shortcut button shrinks the window, passes the chosen id to OnCheck and destroys
 * the object after the 0.2 second tween.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ChooseServer : MonoBehaviour {

    /// <summary>
    /// Signature of the selection callback; it receives the id of the chosen server.
    /// </summary>
    public delegate void ServerCheck ( int id );

    public GameObject serverGroup, serverList;
    public GameObject FormerServer;
    /// <summary>
    /// Id of the server shown on FormerServer; Start reads it straight from LoginPage.serverList,
    /// so it must be a key there before Start runs.
    /// </summary>
    public int ServerID;

    public UILabel r_TitleLabel, t_TitleLabel;

    private GameObject leftArrow_G, rightArrow_G, leftArrow_L, rightArrow_L;
    /// <summary>
    /// Invoked with the chosen id on both exit paths, so it has to be assigned before either kind
    /// of button can be clicked.
    /// </summary>
    public ServerCheck OnCheck;

    /// <summary>
    /// Every group item handed to MakeItem_Group, kept so that a group click can clear the
    /// highlight on all of them at once.
    /// </summary>
    private List<GameObject> Btn_G;
    private TouchScrollPanel battleItemPanel_G, battleItemPanel_L;
    /// <summary>
    /// Vertical spacing between rows: 85 for the server list layout and 70 for the group layout.
    /// </summary>
    private int PosL_y = 85, PosG_y = 70;

    //用於紀錄server細節
    public Dictionary<int, List<LoginPage.ServerInfo>> server = new Dictionary<int, List<LoginPage.ServerInfo>>() ;

    //用於存放server gourp與list
    private List<object> groupData;
    /// <summary>
    /// Servers of the group currently bound to the list panel; UpdateArrows_List counts it to find
    /// the last page.
    /// </summary>
    private List<LoginPage.ServerInfo> listData;

    //目前所在server區域與server
    private int page_G, page_L;

    // Use this for initialization
    void Start () {
	    // Starts almost invisible so the TweenScale below grows the window to full size over 0.2
	    // seconds.
	    gameObject.transform.localScale = new Vector3(0.01f,0.01f,0.01f);

        // Buckets every server by its group field, creating a list the first time a group number
        // appears; each list keeps the enumeration order of serverList.Values.
        foreach (LoginPage.ServerInfo i in LoginPage.serverList.Values) {
            if (!server.ContainsKey(i.group)) {
                server[i.group] = new List<LoginPage.ServerInfo>();
            }

            server[i.group].Add(i);
        }  

        TweenScale.Begin(this.gameObject,0.2f,Vector3.one);

        r_TitleLabel.text = CommonData.Instance.TranslatedLocalString(306);
        t_TitleLabel.text = CommonData.Instance.TranslatedLocalString(307);
      
        // SetupBtn writes a translated string into ServerName, and the next line overwrites it
        // with id and name, for example id 5 and name Alpha give 5.Alpha, so this order matters.
        SetupBtn(FormerServer,1,"formerServer");
        FormerServer.transform.FindChild("ServerName").GetComponent<UILabel>().text = LoginPage.serverList[ServerID].id + "." + LoginPage.serverList[ServerID].name;
        
        //判斷人數狀態字串給予
        if (!string.IsNullOrEmpty(LoginPage.serverList[ServerID].option)) {
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().text = LoginPage.serverList[ServerID].option;
        }
        else if (LoginPage.serverList[ServerID].status == 0 ) {
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(301);
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().color = new Color(0, 1,0,1);
        }
        else if (LoginPage.serverList[ServerID].status == LoginPage.ServerInfo.Status.Low ) {
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(302);
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().color = new Color(0.8627451f, 0.5882353f, 0, 1);
        }
        else if (LoginPage.serverList[ServerID].status == LoginPage.ServerInfo.Status.High ) {
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(303);
            FormerServer.transform.FindChild("ServerType").GetComponent<UILabel>().color = new Color(1,0,0,1);
        }

        // Arrows and both panels must exist before the EnterPage calls, which assign data to
        // battleItemPanel_G and battleItemPanel_L.
        SetupArrow_Group();
        SetupArrow_List();
        SetupGroup();
        SetupList();
            
        //初始化group
        EnterPage_G(0);
        // Opens the list on group 1; the dictionary indexer throws if no server has group 1.
        EnterPage_L(0,1);
	}

    /// <summary>
    /// 初始化group,決定server group的顯示,並且綁定資料
    /// </summary>
    /// <param name="to"></param>
    private void EnterPage_G(int to ) {
        // Rebuilds the group list from the dictionary keys on each call. The keys are boxed ints,
        // so Sort orders them numerically: keys 3, 1, 2 become 1, 2, 3.
        groupData = server.Keys.Cast<object>().ToList();
        groupData.Sort() ;
        page_G = to;
        battleItemPanel_G.Data = groupData.ToArray();
        battleItemPanel_G.Page = page_G;
    }

    /// <summary>
    /// 初始化list,決定server group 下item的顯示,並且綁定資料
    /// </summary>
    /// <param name="to"></param>
    /// <param name="Group"></param>
    private void EnterPage_L ( int to ,int Group) {
        // Binds the dictionary's list for that group and resets the panel to page to, so switching
        // group starts the list at that page.
        listData = server[Group];
        page_L = to;
        battleItemPanel_L.Data = listData.ToArray();
        battleItemPanel_L.Page = page_L;
    }

    /// <summary>
    /// 初始化group table左右按鈕
    /// </summary>
    private void SetupArrow_Group () {
        // Loads the shared arrow prefab under serverGroup; its LButton and RButton children are
        // moved to x -485 and -200 with y and z kept.
        GameObject arrow = NGUITools.AddChild(serverGroup,Resources.Load("UILocal/Prefabs/Server_Arrow") as GameObject );
        arrow.name = "Ani_Arrow";

        leftArrow_G = arrow.transform.FindChild("LButton").gameObject;
        leftArrow_G.transform.localPosition = new Vector3 ( -485, leftArrow_G.transform.localPosition.y, leftArrow_G.transform.localPosition.z );
        MainUIGeneral.AddCourseButton(leftArrow_G, "battlepageswitch", "prev");
        // Clicks call EnterPreviousPage_G on this object by name, so renaming that method breaks
        // the button.
        MainUIGeneral.AddUIButtonMessage(leftArrow_G, this.gameObject, "EnterPreviousPage_G", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow_G, MainUIGeneral.SoundAgree);
        
        MainUIGeneral.AddDoubleClickPreventer(leftArrow_G);

        rightArrow_G = arrow.transform.FindChild("RButton").gameObject;
        rightArrow_G.transform.localPosition = new Vector3(-200, rightArrow_G.transform.localPosition.y, rightArrow_G.transform.localPosition.z);
        MainUIGeneral.AddCourseButton(rightArrow_G, "battlepageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow_G, this.gameObject, "EnterNextPage_G", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow_G, MainUIGeneral.SoundAgree);

        MainUIGeneral.AddDoubleClickPreventer(rightArrow_G);

        arrow.transform.localPosition = new Vector3(28, -60,-1);
    }

    public void EnterPreviousPage_G () {
        // Turns the panel page, then refreshes the arrows; page_G itself is only updated in
        // EnterPage_G and OnPageChanged_Group.
        battleItemPanel_G.PrevPage();
        UpdateArrows_Group();
    }

    public void EnterNextPage_G () {
        battleItemPanel_G.NextPage();
        UpdateArrows_Group();
    }



    /// <summary>
    /// 初始化list table左右按鈕
    /// </summary>
    private void SetupArrow_List () {
        // Same prefab as the group arrows, parented to serverList with the buttons at x -625 and
        // -75.
        GameObject arrow = NGUITools.AddChild(serverList, Resources.Load("UILocal/Prefabs/Server_Arrow") as GameObject);
        arrow.name = "Ani_Arrow";

        leftArrow_L = arrow.transform.FindChild("LButton").gameObject;
        leftArrow_L.transform.localPosition = new Vector3(-625, leftArrow_L.transform.localPosition.y, leftArrow_L.transform.localPosition.z);
        MainUIGeneral.AddCourseButton(leftArrow_L, "battlepageswitch", "prev");
        MainUIGeneral.AddUIButtonMessage(leftArrow_L, this.gameObject, "EnterPreviousPage_L", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(leftArrow_L, MainUIGeneral.SoundAgree);

        MainUIGeneral.AddDoubleClickPreventer(leftArrow_L);

        rightArrow_L = arrow.transform.FindChild("RButton").gameObject;
        rightArrow_L.transform.localPosition = new Vector3(-75, rightArrow_L.transform.localPosition.y, rightArrow_L.transform.localPosition.z);
        MainUIGeneral.AddCourseButton(rightArrow_L, "battlepageswitch", "next");
        MainUIGeneral.AddUIButtonMessage(rightArrow_L, this.gameObject, "EnterNextPage_L", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(rightArrow_L, MainUIGeneral.SoundAgree);

        MainUIGeneral.AddDoubleClickPreventer(rightArrow_L);

        arrow.transform.localPosition = new Vector3(520, -60, -1);
    }


    public void EnterPreviousPage_L () {
        // Same pattern as the group arrows, but driving the list panel and reading page_L.
        battleItemPanel_L.PrevPage();
        UpdateArrows_List();
    }

    public void EnterNextPage_L () {
        battleItemPanel_L.NextPage();
        UpdateArrows_List();
    }

    /// <summary>
    /// 初始化server group
    /// </summary>
    private void SetupGroup () {
        // Recreated before the panel is built, so MakeItem_Group always has a list to add to.
        Btn_G = new List<GameObject>();

        TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();

        prop.itemPrefab = Resources.Load("UILocal/Prefabs/ChannelItem") as GameObject;
        // Five group items per page, with pages 768 units apart; Data starts empty until
        // EnterPage_G binds the sorted keys.
        prop.pageDistance = 768;
        prop.Data = new object[0];
        prop.layoutCallback = this.LayoutItems_Group;
        prop.makeItemCallback = this.MakeItem_Group;
        prop.itemsPerPage = 5;
        prop.btnClickedCallback = this.OnBtnClicked_Group;
        prop.scrollPageChanged = this.OnPageChanged_Group;
        prop.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
        prop.pageIdxPosition = new Vector3(-310, -255, -1);

        // The clip range and collider narrow the panel to the left column around x -310.
        battleItemPanel_G = TouchScrollPanel.CreatePanel(serverGroup, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, prop);
        battleItemPanel_G.GetComponent<UIPanel>().clipRange = new Vector4(-311.3f, -25.4f,289.4f,480);
        battleItemPanel_G.GetComponent<UIPanel>().clipSoftness = new Vector2 ( 20 ,1 );
        battleItemPanel_G.gameObject.transform.FindChild("ScrollPanel").GetComponent<BoxCollider>().center = new Vector3 ( -310,0,0);
        battleItemPanel_G.gameObject.transform.FindChild("ScrollPanel").GetComponent<BoxCollider>().size = new Vector3 ( 280,400,0 );
    }

    /// <summary>
    /// 設置server group顯示大小
    /// </summary>
    /// <param name="aniItems"></param>
    private void LayoutItems_Group ( GameObject[] aniItems ) {
        

        // Places five slots in a column at x -315, starting at y 70 and stepping down PosG_y: slot
        // 0 at 70, slot 4 at 70 - 4 * 70 = -210. The count matches itemsPerPage.
        for (int i = 0; i < 5; ++i ) {

            Vector3 v3;
            v3 = new Vector3();
            v3.x = -315;
            v3.y = 70 - i % 5 * PosG_y;
            aniItems[i].transform.localPosition = v3;
        }
    }

    /// <summary>
    /// 創建server group
    /// </summary>
    /// <param name="aniItem"></param>
    /// <param name="data"></param>
    /// <param name="callbackAdapter"></param>
    private void MakeItem_Group ( GameObject aniItem , object data, string callbackAdapter ) {

        // data is one of the boxed group numbers from groupData, so the cast unboxes it back to
        // int.
        ChannelItem ch = aniItem.GetComponent<ChannelItem>();
        Btn_G.Add(aniItem);
        ch.ServerGroupInfo = (int) data ;

        // Adds the click, sound and double-click handlers only when the object has no
        // UIButtonMessage yet, so an item prepared again gets no second set. The click is sent to
        // the panel object under the callbackAdapter name, not to this script.
        if (ch.gameObject.GetComponent<UIButtonMessage>() == null) {
            MainUIGeneral.AddUIButtonMessage(ch.gameObject, this.battleItemPanel_G.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(ch.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(ch.gameObject);
        }
    }
  
    /// <summary>
    /// btn點選後的callback,通常會重新reset list的數值
    /// </summary>
    /// <param name="src"></param>
    public void OnBtnClicked_Group ( GameObject src) {

        // Reads the group first, then clears the highlight on every recorded group item and
        // highlights only the clicked one with swapped text and outline colours.
        int ServerGroup = src.transform.GetComponent<ChannelItem>().ServerGroupInfo;

        for (int i =0 ; i < Btn_G.Count ; ++i) {
            Btn_G[i].GetComponent<ChannelItem>().ChannelBackground.enabled = false;
            Btn_G[i].GetComponent<ChannelItem>().ChannelName.color = Color.black;
            Btn_G[i].GetComponent<ChannelItem>().ChannelName.effectColor = Color.white;
        }

        src.transform.GetComponent<ChannelItem>().ChannelBackground.enabled = true;
        src.transform.GetComponent<ChannelItem>().ChannelName.color = Color.white;
        src.transform.GetComponent<ChannelItem>().ChannelName.effectColor = Color.black;
        
        // Rebinds the list to the chosen group's servers, starting from page 0.
        EnterPage_L(0, ServerGroup);

    }

    private void OnPageChanged_Group ( TouchScrollPanel src ) {
        // Copies the panel's current page so the arrow logic sees the page the panel shows.
        page_G = battleItemPanel_G.Page;

        UpdateArrows_Group();
    }

    /// <summary>
    /// 重新制定group左右鍵是否顯示
    /// </summary>
    private void UpdateArrows_Group () {
        // Index of the last page with five groups per page: 12 groups give 12 / 5 + 0 = 2, and 10
        // give 2 - 1 = 1. With no groups the result is -1, which hides the right arrow.
        int maxpage = groupData.Count / 5 + (groupData.Count % 5 == 0 ? -1 : 0);

        // The left arrow shows only when there is an earlier page, and the right arrow only before
        // the last page.
        if (page_G == 0) {
            leftArrow_G.SetActive(false);
        }
        else {
            leftArrow_G.SetActive(true);
        }

        if (page_G >= maxpage) {
            rightArrow_G.SetActive(false);
        }
        else {
            rightArrow_G.SetActive(true);
        }
    }

    /// <summary>
    /// 初始化server list
    /// </summary>
    private void SetupList () {
        TouchScrollPanel.Properties prop = new TouchScrollPanel.Properties();

        prop.itemPrefab = Resources.Load("UILocal/Prefabs/ServerItem") as GameObject;
        // Eight servers per page, with pages 1024 units apart.
        prop.pageDistance = 1024;
        prop.Data = new object[0];
        prop.layoutCallback = this.LayoutItems_List;
        prop.makeItemCallback = this.MakeItem_List;
        prop.itemsPerPage = 8;
        prop.btnClickedCallback = this.OnBtnClicked_List;
        prop.scrollPageChanged = this.OnPageChanged_List;
        prop.pageIdxLabelPrefab = Resources.Load("UILocal/Prefabs/SimpleLabel") as GameObject;
        prop.pageIdxPosition = new Vector3(170, -255, -1);

        // The clip range and collider cover the right-hand area centred at x 170, y -70.
        battleItemPanel_L = TouchScrollPanel.CreatePanel(serverList, Resources.Load("UILocal/Prefabs/SimpleScrollPanel") as GameObject, prop);
        battleItemPanel_L.GetComponent<UIPanel>().clipRange = new Vector4(170, -70,570,390);
        battleItemPanel_L.GetComponent<UIPanel>().clipSoftness = new Vector2(30, 1);
        battleItemPanel_L.gameObject.transform.FindChild("ScrollPanel").GetComponent<BoxCollider>().center = new Vector3(170, -70, 0);
        battleItemPanel_L.gameObject.transform.FindChild("ScrollPanel").GetComponent<BoxCollider>().size = new Vector3(520, 380, 0);
    }

    /// <summary>
    /// 創建list layout
    /// </summary>
    /// <param name="aniItems"></param>
    private void LayoutItems_List(GameObject[] aniItems) {

        // Two columns of four: slots 0-3 at x 35 and 4-7 at x 305, with y = 60 - (i % 4) * PosL_y,
        // so slot 5 sits at 60 - 85 = -25.
        for (int i = 0; i < 8; ++i) {

            Vector3 v3;
            v3 = new Vector3();
            if ( i / 4 == 0 ) {
                v3.x = 35;
            }
            else {
                v3.x = 305;
            }
            v3.y = 60 - i % 4 * PosL_y;
            aniItems[i].transform.localPosition = v3;
        }
    }

    /// <summary>
    /// 創建list item
    /// </summary>
    /// <param name="aniItem"></param>
    private void MakeItem_List(GameObject aniItem, object data , string callbackAdapter ) {

        ServerItem ch = aniItem.GetComponent<ServerItem>();

        // data comes from listData, so the as-cast yields a ServerInfo.
        ch.ServerInfo = data as LoginPage.ServerInfo ;

        if (ch.gameObject.GetComponent<UIButtonMessage>() == null) {
            MainUIGeneral.AddUIButtonMessage(ch.gameObject, this.battleItemPanel_L.gameObject, callbackAdapter, UIButtonMessage.Trigger.OnClick);
            MainUIGeneral.AddUIButtonSoundPlayer(ch.gameObject, MainUIGeneral.SoundAgree);
            MainUIGeneral.AddDoubleClickPreventer(ch.gameObject);
        }
    }
    /// <summary>
    /// 當按下item後的callback
    /// </summary>
    /// <param name="src"></param>
    public void OnBtnClicked_List ( GameObject src) {

        // The id is read from the clicked item before the window starts closing.
        int ID = src.transform.GetComponent<ServerItem>().ServerInfo.id ;
       
        // Shrinks the window over 0.2 seconds, reports the id, then destroys the object after the
        // same 0.2 second delay so the tween can finish first.
        TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
        OnCheck(ID);
        Invoke("DestroyObj", 0.2f);
    }

    private void OnPageChanged_List ( TouchScrollPanel src ) {
        page_L = battleItemPanel_L.Page;

        UpdateArrows_List();
    }

    /// <summary>
    /// 重新制定list左右鍵是否顯示
    /// </summary>
    private void UpdateArrows_List () {
        // Same last-page formula with eight per page: 17 servers give 2 + 0 = 2, and 16 give 2 - 1
        // = 1.
        int maxpage = listData.Count / 8 + (listData.Count % 8 == 0 ? -1 : 0);

        if (page_L == 0) {
            leftArrow_L.SetActive(false);
        }
        else {
            leftArrow_L.SetActive(true);
        }

        if (page_L >= maxpage) {
            rightArrow_L.SetActive(false);
        }
        else {
            rightArrow_L.SetActive(true);
        }
    }

    /// <summary>
    /// 初始化server group 0
    /// </summary>
    /// <param name="button"></param>
    /// <param name="textID"></param>
    /// <param name="courseNumber"></param>
    private void SetupBtn ( GameObject button ,int textID , string courseNumber ) {
        // Labels the button, then routes its clicks by name to OnBtnClicked on this object, with
        // sound and a double-click guard.
        button.transform.FindChild("ServerName").GetComponent<UILabel>().text = CommonData.Instance.TranslatedLocalString(textID);

        MainUIGeneral.AddCourseButton(button, "ChooseServer", courseNumber);
        MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);

        MainUIGeneral.AddDoubleClickPreventer(button);
    }

    /// <summary>
    /// 場景的關閉
    /// </summary>
    /// <param name="src"></param>
    private void OnBtnClicked (GameObject src) {
        
        // Only the shortcut button is acted on: the stored ServerID is reported, then the window
        // shrinks and is destroyed after 0.2 seconds.
        if (src == FormerServer) {
            OnCheck(ServerID);
            TweenScale.Begin(this.gameObject,0.2f,Vector3.zero);
            Invoke("DestroyObj",0.2f);
        }
    }

    /// <summary>
    /// 釋放自己
    /// </summary>
    private void DestroyObj () {
        // Reached by name through Invoke once the closing tween has had time to run.
        GameObject.Destroy(this.gameObject);
    }
	
	// Update is called once per frame
	void Update () {

	}
}
