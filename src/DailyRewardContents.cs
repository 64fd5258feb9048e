/*
 * Lays out a grid of daily gift boxes and marks the ones already claimed. Start hides the object
 * and asks ABAssetModel to preload three icon textures; the load-complete listener runs init. init
 * instantiates 20 boxes in rows of 8, fills them from OnlineGifts, wires the button to the owning
 * page's onClick, ticks the boxes below progress, then shows the object with its enter clip. The
 * owning page must set progress, DailyRewardPage, longPressCallBack and buttonText before init
 * runs, and it later calls tick and setButtonText.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class DailyRewardContents : MonoBehaviour
{ 
    [HideInInspector]
    public GameObject DailyRewardPage;

    /// <summary>
    /// init ticks boxes 0 to progress-1; the default of -1 ticks none.
    /// </summary>
    [HideInInspector]
    public int progress = -1;
    
    /// <summary>
    /// Text ID read once by init for the button label; after that, setButtonText changes the label.
    /// </summary>
    [HideInInspector]
    public int buttonText = 5001250;
    
    /// <summary>
    /// row is the number of boxes per grid row and col the number of rows used for vertical
    /// centering. OnlineGifts needs at least days entries, because init indexes gifts[0] through
    /// gifts[days-1].
    /// </summary>
    private const int row = 8;
    private const int col = 3;
    private const int days = 20;
    private const int ofssetY = -30;
    private const float widthOffset = 114f;
    private const float heightOffset = -147f;
    GameObject[] rewardBox;
    
    public CardButton.ButtonEvent longPressCallBack;
    UILabel buttonUILabel;
    
    private ABAssetModel assetModel;
    private List<string> assetNames;
    
    /// <summary>
    /// The index is ignored; the load-complete event is what starts init.
    /// </summary>
    private void onLoadComplete(int index){
        init();
    }
    
    private void onLoadError(int index, string error){
        
    }
    
    void Start ()
    {
        // Stays hidden until init has built the grid.
        gameObject.SetActive(false);
        
        // Preread the reward textures.
        assetNames = new List<string>();
        assetNames.Add("Texture/Icon/ICON_friend");
        assetNames.Add("Texture/Icon/ICON_money01");
        assetNames.Add("Texture/Icon/gold04");
        
        ABAssetModel.Listener l = new ABAssetModel.Listener();
        l.onLoadComplete = onLoadComplete;
        l.onLoadError = onLoadError;
        
        assetModel = new ABAssetModel();
        assetModel.InceptTask(assetNames,l);
    }
    
    void init(){
        UnityEngine.Object boxobj = Resources.Load ("UILocal/Prefabs/DailyRewardBox");
        GameObject cbprefab = Resources.Load ("UILocal/Prefabs/cardButton") as GameObject;
        GameObject rewardprefab = Resources.Load ("UILocal/Prefabs/reward") as GameObject;
        
        Vector3 pos = new Vector3 (0, 0, -1f);
        rewardBox = new GameObject[days];
        Vector3 tmpPos, tmpScale;
        List<OnlineGift> gifts = GameApp.Instance.ActivityData.OnlineGifts;
        for (int i = 0; i < days; i++) {
            // instantiate box
            rewardBox [i] = Instantiate (boxobj) as GameObject;
            tmpScale = rewardBox [i].transform.localScale;
            rewardBox [i].transform.parent = gameObject.transform;
            
            // translate position
            pos.x = (i % row - (row - 1) / 2f) * widthOffset;
            // Centers the grid. For i = 10: the column is 10 % 8 = 2, so x = (2 - 3.5) * 114 =
            // -171; the row is 10 / 8 = 1, so y = (1 - 1) * -147 - 30 = -30.
            pos.y = (i / row - (col - 1) / 2f) * heightOffset + ofssetY;
            rewardBox [i].transform.localPosition = pos;
            
            // resacle
            rewardBox [i].transform.localScale = tmpScale;

            // AttatchmentModel
            Mail.Attachment attachment = gifts [i].GiftInfo;

            // day
            rewardBox [i].transform.FindChild ("day").GetComponent<UILabel> ().text = "DAY " + (i + 1);

            // reward amount
            rewardBox [i].transform.FindChild ("amount").GetComponent<UILabel> ().text = "x" + attachment.m_Amount;  
            
            // set reward
            if (attachment.m_Type == 0) {
                // When m_Type is 0, no card button is created, and the box keeps only its day and
                // amount labels.
                continue;
            }
            
            // reward
            GameObject reward = NGUITools.AddChild (rewardBox [i], cbprefab);
            // The name "reward" is what tick looks up.
            reward.name = "reward";
            
            tmpPos = reward.transform.localPosition;
            tmpPos.z = -1f;
            reward.transform.localPosition = tmpPos;
            
            CardButton cb = reward.GetComponent<CardButton> ();
            CardButton.Property cp = Main.Instance.GenerateMailAttatchmentProp ((AttachmentKind)attachment.m_Type, attachment.m_ID, attachment.m_Amount);
            cp.isBottomShow = false;//显示
            // A long press on a card goes to the callback supplied by the owning page.
            cp.onLongPress = longPressCallBack;
            cb.ShowCardButton (cp);
        }
        
        // add closeButton
        GameObject button = (transform.FindChild ("button")).gameObject;
        // Clicks go to the page object as onClick, and the page's state decides whether it ticks a
        // box or leaves.
        MainUIGeneral.AddUIButtonMessage (button, DailyRewardPage, "onClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddCourseButton (button, "DailyRewardContents", "Receive");
        MainUIGeneral.AddDoubleClickPreventer (button);
        
        MainUIGeneral.AddUIButtonSoundPlayer (button, MainUIGeneral.SoundAgree);
        
        buttonUILabel = (button.transform.FindChild ("Label")).GetComponent <UILabel> ();
        buttonUILabel.text = MainUIGeneral.FormatString (buttonText);
        
        (transform.FindChild ("pageInfo")).GetComponent<UILabel> ().text = MainUIGeneral.FormatString (5001248);
        (transform.FindChild ("contentInfo")).GetComponent<UILabel> ().text = MainUIGeneral.FormatString (5001249);
        (transform.FindChild ("activityInfo")).GetComponent<UILabel> ().text = GameApp.Instance.ActivityData.OnlieGiftPeriod;
        
        tickTo (progress);
        
        gameObject.SetActive(true);
        animation.Play("enter");
    }

    /// <summary>
    /// Uses the card button's stater when the reward child has a CardButton; otherwise it enables
    /// that child's CheckMark sprite.
    /// </summary>
    void tick (int index)
    {
        Transform t = rewardBox [index].transform.FindChild ("reward");
        CardButton cb = t.GetComponent<CardButton> ();
        if (cb) {
            cb.EnableStater (true);
        } else {
            t.FindChild ("CheckMark").GetComponent<UISprite> ().enabled = true;
        }
    }

    /// <summary>
    /// A value of 0 or less ticks nothing.
    /// </summary>
    void tickTo (int to)
    {
        for (int i = 0; i < to; i++) {
            
            tick (i);
        }
    }

    /// <summary>
    /// Ticks the box at index progress, the first one after the range init ticked. With progress 3,
    /// init ticks boxes 0 to 2 and this call ticks box 3.
    /// </summary>
    public void tick ()
    {
        tick (progress);         
    }

    public void setButtonText (int i)
    {
        buttonUILabel.text = MainUIGeneral.FormatString (i);
    }
    void OnDestroy ()
    {
        MRelease.ClearAllObjectPoint (this);
    }
}
