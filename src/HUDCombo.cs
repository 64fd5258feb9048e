/*
 * Displays a running combo count as up to four digit sprites that fade out after a pause.
 * ShowCombo adds to the total, picks a sprite per digit, shows the panel at full alpha and
 * restarts a 1.5-second hold. Update counts that hold down, then starts a one-second TweenAlpha to
 * 0, and deactivates the object once alpha is 0 and HideCombo has been called. HideCombo only
 * resets the total and marks the combo for hiding; the fade still decides when it vanishes.
 */
using System;
using System.Runtime.Versioning;
using UnityEngine;

public class HUDCombo : MonoBehaviour
{
    // 停留的時間秒數
    private const float fWaitSeconds = 1.5f;

    // 停留時間計算
    private bool _bStartHide;
    private float _fWaitSeconds;

    private bool hideCombo = false;

    // 最終combo總和
    private int _iComboValue;
    //widgets
    private UIPanel _pPanel;
    private UISprite _pComboNum1;
    private UISprite _pComboNum10;
    private UISprite _pComboNum100;
    private UISprite _pComboNum1000;

    public string _fspComboNum1 = "Num_1";
    public string _fspComboNum10 = "Num_10";
    public string _fspComboNum100 = "Num_100";
    public string _fspComboNum1000 = "Num_1000";

    void Start()
    {
		_pPanel 						= gameObject.GetComponent<UIPanel>();
		CGameObjectUtil.FindComponentWithName<Type, UISprite >(this.transform, _fspComboNum1, typeof(UISprite), ref _pComboNum1, true);
		CGameObjectUtil.FindComponentWithName<Type, UISprite >(this.transform, _fspComboNum10, typeof(UISprite), ref _pComboNum10, true);
		CGameObjectUtil.FindComponentWithName<Type, UISprite >(this.transform, _fspComboNum100,	typeof(UISprite), ref _pComboNum100, true);
        CGameObjectUtil.FindComponentWithName<Type, UISprite >(this.transform, _fspComboNum1000, typeof(UISprite), ref _pComboNum1000, true);

        gameObject.SetActive(false);
    }

    void OnDestroy()
    {        
        _pPanel = null;
        _pComboNum1 = null;
        _pComboNum10 = null;
        _pComboNum100 = null;
        _pComboNum1000 = null;
        MRelease.ClearAllObjectPoint(this);
    }
    
    void Update()
    {
        // Runs every frame the object is active; the timer keeps going below 0, but _bStartHide
        // lets the fade start only once per ShowCombo.
        _fWaitSeconds -= Time.deltaTime;
        if (_fWaitSeconds < 0 && _bStartHide == false)
        {
            // flag
            _bStartHide   = true;
            // set alpha
            _pPanel.alpha = 1.0f;
            // set tween
            var tween_alpha        = TweenAlpha.Begin(gameObject, 1, 0);
            tween_alpha.method     = UITweener.Method.EaseOut;
            tween_alpha.steeperCurves = true;            
            tween_alpha.Play(true);
        }
        else if (_pPanel.alpha == 0 && hideCombo == true)
        {
            // Reached only after HideCombo; otherwise the faded panel stays active at alpha 0.
            gameObject.SetActive(false);
        }
    }

    // 取得目前combo數值
    public int GetComboValue()
    {
        return _iComboValue;
    }
    
    public void ShowCombo(int combo)
    {
        hideCombo = false;
        // Adds to the stored total, so negative values lower it; the clamp keeps it within four
        // digits.
        _iComboValue = Mathf.Clamp(_iComboValue + combo, 0, 9999);

        // 1連以下不秀
        if (_iComboValue <= 1)
        {
            return;
        }

        // 設定數字
        string num1 = "HUD_c" + (_iComboValue % 10).ToString();
        // Example 1234: digits 4, 234/10 = 3, 234/100 = 2 and 1234/1000 = 1, giving HUD_c4,
        // HUD_c3, HUD_c2 and HUD_c1.
        string num10 = "HUD_c" + ((_iComboValue % 100) / 10).ToString();
        string num100 = "HUD_c" + ((_iComboValue % 1000) / 100).ToString();
        string num1000 = "HUD_c" + ((_iComboValue) / 1000).ToString();

        _pPanel.alpha = 1.0f;
        // 秀個位數
        _pComboNum1.spriteName = num1;
        _pComboNum1.MakePixelPerfect();
        // 十位數
        if (_iComboValue > 9)
        {
            _pComboNum10.enabled = true;
            _pComboNum10.spriteName = num10;
            _pComboNum10.MakePixelPerfect();
        }
        else
        {
            // Leading digits are disabled, not drawn as 0: 57 shows only the ones and tens
            // sprites.
            _pComboNum10.enabled = false;
        }
        // 百位數
        if (_iComboValue > 99)
        {
            _pComboNum100.enabled = true;
            _pComboNum100.spriteName = num100;
            _pComboNum100.MakePixelPerfect();
        }
        else
        {
            _pComboNum100.enabled = false;
        }
        // 千位數
        if (_iComboValue > 999)
        {
            _pComboNum1000.enabled = true;
            _pComboNum1000.spriteName = num1000;
            _pComboNum1000.MakePixelPerfect();
        }
        else
        {
            _pComboNum1000.enabled = false;
        }

        // show it
        gameObject.SetActive(true);
        _bStartHide = false;
        _fWaitSeconds = fWaitSeconds;

        // Stops a fade already under way, so the panel keeps the alpha of 1 set above.
        TweenAlpha tween_alpha = gameObject.GetComponent<TweenAlpha>();
        if (tween_alpha)
        {
            tween_alpha.enabled = false;
        }
    }

    public void HideCombo()
    {
        hideCombo = true;
        // Resets the total so the next ShowCombo counts from zero.
        _iComboValue = 0;
    }
}
