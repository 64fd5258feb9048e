/*
 * Shows one server channel entry: setting ServerGroupInfo activates the object, writes the number
 * into localized format 308, and highlights only group 1.
 */
using UnityEngine;
using Game;

public class ChannelItem : MonoBehaviour
{
    public UILabel ChannelName;
    public UISprite ChannelBackground;
    
    private int serverGroupInfo;
	
    public int ServerGroupInfo
    {
        get{ return serverGroupInfo;}
        // Values other than 1 just hide the background and leave the label colors as they were.
        set
        {
            serverGroupInfo = value;
            gameObject.SetActive(true);
            ChannelName.text = string.Format(MainUIGeneral.FormatStringL(308),serverGroupInfo);
            if(serverGroupInfo == 1)
            {
                ChannelBackground.enabled = true;
                ChannelName.color = Color.white;
                ChannelName.effectColor = Color.black;            
            }
            else
            {
                ChannelBackground.enabled = false;
            }
        }
    }
	// Use this for initialization
	void Start ()
    {      
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
