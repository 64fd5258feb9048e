/*
 * Builds a start-menu overlay that fades in when created and fades out when clicked. Awake looks
 * up each named child, fills the label text from CommonData translated strings and resizes two
 * children to the screen. It also gives every child it finds its own TweenAlpha starting at alpha
 * 0, and collects these tweens in listAlphas. OnClick sets bFadeIn to false and plays the root
 * tween and every collected tween backwards. OnFadeOutFinish then invokes OnPlayGame and destroys
 * the menu object, but only when bFadeIn is false.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDControllerMenu : MonoBehaviour {
    /// <summary>
    /// Holds every tween created by _AddTween, so OnClick can reverse all of them together with the
    /// root TweenAlpha.
    /// </summary>
    List<TweenAlpha> listAlphas = new List<TweenAlpha>();

    /// <summary>
    /// control labels
    /// </summary>
    UILabel ButtonA;
    UILabel ButtonB;
    UILabel ButtonL;
    UILabel ButtonR;
    UILabel ButtonX;
    UILabel Buttonll;
    UILabel Direction;
    UILabel Title;

    //startup fade in, true--fade in, false--fade out
    bool bFadeIn = true;

    void Awake()
    {
        // Each block is skipped when its child is missing, and a child without a UILabel still
        // gets its fade tween.
        Transform tf = transform.FindChild("ButtonA");
        if (tf != null)
        {
            ButtonA = tf.GetComponent<UILabel>();
            if (ButtonA != null)
            {
                ButtonA.text = CommonData.Instance.TranslatedString(19);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("ButtonB");
        if (tf != null)
        {
            ButtonB = tf.GetComponent<UILabel>();
            if (ButtonB != null)
            {
                ButtonB.text = CommonData.Instance.TranslatedString(20);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("ButtonX");
        if (tf != null)
        {
            ButtonX = tf.GetComponent<UILabel>();
            if (ButtonX != null)
            {
                ButtonX.text = CommonData.Instance.TranslatedString(21);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("ButtonL");
        if (tf != null)
        {
            ButtonL = tf.GetComponent<UILabel>();
            if (ButtonL != null)
            {
                ButtonL.text = CommonData.Instance.TranslatedString(18);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("ButtonR");
        if (tf != null)
        {
            ButtonR = tf.GetComponent<UILabel>();
            if (ButtonR != null)
            {
                ButtonR.text = CommonData.Instance.TranslatedString(22);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("Buttonll");
        if (tf != null)
        {
            Buttonll = tf.GetComponent<UILabel>();
            if (Buttonll != null)
            {
                Buttonll.text = CommonData.Instance.TranslatedString(23);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("Direction");
        if (tf != null)
        {
            Direction = tf.GetComponent<UILabel>();
            if (Direction != null)
            {
                Direction.text = CommonData.Instance.TranslatedString(17);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("Title");
        if (tf != null)
        {
            Title = tf.GetComponent<UILabel>();
            if (Title != null)
            {
                Title.text = CommonData.Instance.TranslatedString(16);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("Direction");
        if (tf != null)
        {
            Direction = tf.GetComponent<UILabel>();
            if (Direction != null)
            {
                Direction.text = CommonData.Instance.TranslatedString(17);
            }
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("Plane01");
        if (tf != null)
        {
            // Scales the plane against a 1024-pixel-wide layout; e.g. a 2048-wide screen with
            // OffsetScale 1 doubles it. The multiply builds on the prefab's own scale.
            tf.localScale *= (Screen.width / 1024.0f) * UIAutoResize.OffsetScale;
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("Plane02");
        if (tf != null)
        {
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("A");
        if (tf != null)
        {
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("B");
        if (tf != null)
        {
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("X");
        if (tf != null)
        {
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("Y");
        if (tf != null)
        {
            _AddTween(tf, 1.0f);
        }

        tf = transform.FindChild("BackGround");
        if (tf != null)
        {
            // Sizes the background to the screen plus 50 in each direction, times OffsetScale;
            // e.g. 1280x720 with OffsetScale 1 gives 1330x770. It fades only up to 0.7 alpha.
            tf.localScale = new Vector3((Screen.width + 50) * UIAutoResize.OffsetScale,
                  (Screen.height + 50) * UIAutoResize.OffsetScale, 1);
            _AddTween(tf, 0.7f);
        }
    }

    void OnClick()
    {
        // Without a TweenAlpha on this object the click does nothing: no tween is reversed and
        // bFadeIn stays true.
        TweenAlpha alpha = GetComponent<TweenAlpha>();
        if (alpha != null)
        {
            bFadeIn = false;
            // Play(false) runs each tween backwards, from its 'to' value down to 0.
            alpha.Play(false);
            foreach (TweenAlpha item in listAlphas)
            {
                item.Play(false);
            }
        }
    }

    public delegate void FnOnPlayGame();
    /// <summary>
    /// Assigned by the caller; invoked once the fade-out has finished, just before this object is
    /// destroyed.
    /// </summary>
    public FnOnPlayGame OnPlayGame;

    void OnFadeOutFinish()
    {
        //fadeout finish and destroy the UI
        if (!bFadeIn)
        {
            if (OnPlayGame != null)
            {
                OnPlayGame();
            }
            // Destroy comes after the callback, so the callback can still reach this menu object.
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Adds a new TweenAlpha on every call and configures it as a single linear one-second fade
    /// from alpha 0 to 'to', with no delay.
    /// </summary>
    void _AddTween(Transform pTrans, float to)
    {
        TweenAlpha alpha = pTrans.gameObject.AddComponent<TweenAlpha>();
        if (alpha != null)
        {
            alpha.method = UITweener.Method.Linear;
            alpha.style = UITweener.Style.Once;
            alpha.delay = 0.0f;
            alpha.duration = 1.0f;
            alpha.from = 0.0f;
            alpha.to = to;

            // Registered only when AddComponent returned a tween, so listAlphas never holds nulls.
            listAlphas.Add(alpha);
        }
    }
}
