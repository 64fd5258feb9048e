/*
 * Runs a timed bomb on a character: a countdown with an on-screen digit and energy display that
 * follows the character, then one explosion. Init stores the table entry and callback, builds the
 * HUD, finds the Spine anchor, starts the countdown and calls Update once so the display is placed
 * at once. After the time drops below zero, the next frame plays the effect and sound, knocks the
 * character flying, applies damage and invokes the callback. After that, Update only refreshes the
 * display until the component is destroyed, which also removes the HUD.
 */
using UnityEngine;
using System;

public class Pyroblast : MonoBehaviour {
	
    enum State
    {
        None,
        Countdown,
        Explosion,
        Down,
    }
    
    State               state = State.None;
    PyroblastEntry      info;
	Action              callback;

	float countdownTime;
    float  fHeight = 0.2f;
    Transform tfSpine;

    GameObject          hudPyroblast = null;
    UISprite[]          seconds = new UISprite[3];
    UISprite            energy;
	
    /// <summary>
    /// Sprite names indexed by the digit value 0 to 9.
    /// </summary>
    string[]			sprites = new string[] {
        "HUD_c0",
        "HUD_c1",
        "HUD_c2",
        "HUD_c3",
        "HUD_c4",
        "HUD_c5",
        "HUD_c6",
        "HUD_c7",
        "HUD_c8",
        "HUD_c9",
    };

    void ResetCountdownTime()
    {
        this.countdownTime = this.info.fTime;
    }

    Vector3 TransPos
    {
        get
        {
            Vector3 pos = tfSpine.position; 
            pos.y += fHeight;

            return pos;
        }
    }
    void SetupSpine()
    {
        // Falls back to this transform when no descendant is named Spine; the search includes this
        // object itself.
        tfSpine = transform;

        Transform[] childs = GetComponentsInChildren<Transform>();

        foreach (Transform child in childs)
        {
            if (child.name == "Spine")
            {
                tfSpine = child;
                break;
            }
        }
    }

    void SetupUI() {
        // find hud screen
        GameObject hud = GameObject.Find("HUD_Screen");
        // Without a HUD screen or prefab, hudPyroblast stays null and UpdateUI skips all display
        // work.
        if (hud == null) {
            return;
        }

        // create top layer gameobject
        this.hudPyroblast = Instantiate(Resources.Load("UILocal/HUD/HUD_SFX_BOOM"))as GameObject;
        if (this.hudPyroblast == null) {
            return;
        }
        // setup transform
        Vector3 pos = this.hudPyroblast.transform.localPosition;
        Quaternion rotation = this.hudPyroblast.transform.localRotation;
        Vector3 scale = this.hudPyroblast.transform.localScale;
        this.hudPyroblast.transform.parent= hud.transform;
        this.hudPyroblast.transform.localPosition = pos;
        this.hudPyroblast.transform.localRotation = rotation;
        this.hudPyroblast.transform.localScale = scale;

        // setup sprite component
        this.seconds[0]=(this.hudPyroblast.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<UISprite>();
        this.seconds[1]= (this.hudPyroblast.GetComponent<WidgetsCollector>().collects[1] as GameObject).GetComponent<UISprite>();
        this.seconds[2]= (this.hudPyroblast.GetComponent<WidgetsCollector>().collects[2] as GameObject).GetComponent<UISprite>();
        this.energy = (this.hudPyroblast.GetComponent<WidgetsCollector>().collects[3] as GameObject).GetComponent<UISprite>();
    }

    public void Init(PyroblastEntry info, Action callback) {
        this.info = info;
        this.callback = callback;


        this.SetupUI();
        this.SetupSpine();

		this.ResetCountdownTime();
        state = State.Countdown;

		Update();
	}

    void UpdateUI()
    {
        if (hudPyroblast == null)
        {
            return;
        }

        //top layer position update
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(TransPos);
        // Converts screen pixels into UI units and moves the origin to the screen middle.
        screenPoint *= UIAutoResize.UIScale;
        screenPoint -= UIAutoResize.ScreenCenter;
        this.hudPyroblast.transform.localPosition = screenPoint;
        
        // The display rounds up: 4.3 s left gives intTime 5 and floatTime 0.3. Once the countdown
        // is past zero, -0.02 gives intTime 1 and floatTime 0.
        int intTime = (int)this.countdownTime+1;
        float floatTime = Mathf.Clamp01(this.countdownTime - (int)this.countdownTime);

        // seconds setup
        if (intTime >= 100)
        {
            seconds[0].gameObject.SetActive(false);
            seconds[1].gameObject.SetActive(false);
            seconds[2].gameObject.SetActive(false);
        }
        else if (intTime >= 10)
        {
            seconds[0].gameObject.SetActive(false);
            seconds[1].gameObject.SetActive(true);
            seconds[2].gameObject.SetActive(true);
            seconds[1].spriteName = sprites[intTime/10];
            seconds[2].spriteName = sprites[intTime % 10];
        }
        else
        {
            seconds[0].gameObject.SetActive(true);
            seconds[1].gameObject.SetActive(false);
            seconds[2].gameObject.SetActive(false);
            seconds[0].spriteName = sprites[intTime % 10];
        }

        // Fades the digits in while the fractional part is under 0.1, e.g. floatTime 0.05 gives
        // alpha 0.5.
        if (floatTime < 0.1f)
        {
            seconds[0].alpha = floatTime * 10.0f;
            seconds[1].alpha = floatTime * 10.0f;
            seconds[2].alpha = floatTime * 10.0f;
        }
        else
        {
            seconds[0].alpha = 1.0f;
            seconds[1].alpha = 1.0f;
            seconds[2].alpha = 1.0f;
        }

        energy.fillAmount = floatTime;
        // Green falls with the share of time remaining, so the bar shifts from yellow toward red.
        energy.color = new Color(1.0f, this.countdownTime / this.info.fTime, 0.0f);
    }

    void ExecuteHurt() {
		CHurtInfo hurtInfo = new CHurtInfo();
		hurtInfo.m_HurtState = CHurtInfo.HurtState.HITFLY;
		hurtInfo.m_fDistance = 0.7f;
		hurtInfo.m_AttackerPos = this.transform.position;
		this.SendMessage("OnHurtWithEvent", hurtInfo, SendMessageOptions.DontRequireReceiver);
	}

    void ExecuteDamage() {
        CharacterAttribute charAttr = gameObject.GetComponent<CharacterAttribute>();
        if (charAttr == null) {
            return;
        }

        // iDamage is a percentage of max HP: MaxHP 1000 with iDamage 25 gives 250, clamped to
        // 0..MaxHP.
        int damage = Mathf.Clamp((int)((float)charAttr.MaxHP * (float)this.info.iDamage / 100.0f), 0, charAttr.MaxHP);
        gameObject.SendMessage("OnApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
    }

    void ExecuteArt() {
        this.SendMessage("OnHitWithPyroblast", this.info.sSFX, SendMessageOptions.DontRequireReceiver);
        GameSoundManager.Instance.PlayOneShot(this.info.sSound, this.transform.position);
    }

	// Update is called once per frame
	void Update () {

        switch (this.state) {
            case State.None: {
                break;
            }
            case State.Countdown: {
                this.countdownTime -= Time.deltaTime;
                if (this.countdownTime < 0.0f)
                {
                    // end
                    this.state = State.Explosion;
                }
                break;
            }
            // Runs for one frame only, since the state moves to Down straight after.
            case State.Explosion: {
                this.ExecuteArt();
                this.ExecuteHurt();
                this.ExecuteDamage();
                this.callback();

                this.state = State.Down;
                break;
            }
        }
        this.UpdateUI();
	}

    void OnDestroy() {
        UnityEngine.Object.Destroy(this.hudPyroblast);
        this.hudPyroblast = null;
    }
}
