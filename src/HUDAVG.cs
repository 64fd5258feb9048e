/*
 * Shows a dialogue board with an icon and text typed out by a TypewriterEffectEx. ShowAVG finds
 * the main controller by tag if needed and loads the icon texture from its asset store. It then
 * replaces the typewriter with a fresh one holding the text, hides the next-step button and shows
 * the board; OnTypewriterDone reveals that button. BoardSide moves the anchor of the object named
 * "AVG_Board" by a negative or positive vertical relative offset.
 */
using System.Runtime.Versioning;
using UnityEngine;

public class HUDAVG : MonoBehaviour
{
    public enum Side
    {
        Bottom,
        Top
    }

    [SerializeField]
    private UITexture   _pUIIcon;
    [SerializeField]
    private UILabel     _pUIText;
    [SerializeField]
    private GameObject  _pNextSetpBtn;

    private UIAnchor    _pUIUIAnchor;
    private Side        _eSide              = Side.Bottom;
    private ABFMainController _pMainController = null;
    private TypewriterEffectEx typewriterEffectEx;

    void Awake()
    {
        GameObject   _pUIBoard = GameObject.Find("AVG_Board");
        if(_pUIBoard)
            _pUIUIAnchor = _pUIBoard.GetComponent<UIAnchor>();
    }

    void Start()
    {       
        // Starts hidden until ShowAVG is called.
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
        _pUIIcon = null;
        _pUIText = null;
        _pUIUIAnchor = null;
        _pNextSetpBtn = null;
    }

    public void ShowAVG(string icon, string text)
    {
        if (_pMainController == null)
        {
            GameObject main_ctrller_objecct = GameObject.FindGameObjectWithTag("main_control");
            if (main_ctrller_objecct)
            {
                _pMainController = main_ctrller_objecct.GetComponent<ABFMainController>();
            }
        }       
        
        _pUIIcon.gameObject.SetActive(string.Empty != icon);

        _pUIIcon.mainTexture = _pMainController.AssetModelObj.GetAsset(icon) as Texture;
        _pUIIcon.MakePixelPerfect();

        typewriterEffectEx = _pUIText.gameObject.GetComponent<TypewriterEffectEx>();
        if (typewriterEffectEx != null)
        {
            // A fresh component on each call restarts the typing; Unity destroys the old one at
            // the end of the frame.
            Destroy(typewriterEffectEx);
		}
        typewriterEffectEx = _pUIText.gameObject.AddComponent<TypewriterEffectEx>();
        typewriterEffectEx.eventListener = this.gameObject;
        typewriterEffectEx.FinalText = text;
        _pNextSetpBtn.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void HideAVG()
    {
        gameObject.SetActive(false);
    }    

    public Side BoardSide
    {
        get
        {
            return _eSide;
        }
        set
        {
            _eSide = value;
            // Without an anchor (no AVG_Board found in Awake) only the side is stored.
            if (null != _pUIUIAnchor)
            {
                switch (_eSide)
                {
                    case Side.Bottom:
                        _pUIUIAnchor.relativeOffset.y = -0.387f;
                        break;

                    case Side.Top:
                        _pUIUIAnchor.relativeOffset.y = 0.387f;
                        break;
                }
            }			
		}
	}	
	
    void OnTypewriterDone()
    {
        // Clears typewriterEffectEx, so a later FinalizeText does nothing until the next ShowAVG.
        if (_pNextSetpBtn != null)
        {
            _pNextSetpBtn.gameObject.SetActive(true);
            typewriterEffectEx = null;
        }
    }

    private void FinalizeText()
    {
        // Only acts while typing is in progress, between ShowAVG and OnTypewriterDone.
        if (typewriterEffectEx != null)
        {
            typewriterEffectEx.Finalize();
        }
    }
}
