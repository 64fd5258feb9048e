/*
 * Turns animation events on the attached Animation into effects, sounds and camera shakes, and
 * moves "soul" effects toward this object. Each event handler deserializes the event's string
 * parameter into a BscFrameData and reads its slots. Effects are created by CreateMySFX, given a
 * lifetime and position by _SetSFXPosition, and matched to the animation speed by _SetSFXSpeed.
 * Sounds use per-object GameSound channels from InitSound, or GameSoundManager's shared SE
 * playback when there are none. Soul effects do nothing until InitSoul runs, and UpdateSoul must
 * be called every frame to move them. Subclasses can override the virtual hooks for position,
 * attach point, speed and player status.
 */
using System.Collections;

using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationHandler : MonoBehaviour
{
    /// <summary>
    /// Values are explicit and leave gaps (after 31, 50, 104 and 203), so each name keeps its
    /// number no matter where a member is added, and a new member needs an unused value.
    /// </summary>
    public enum AnimeID
    {
        NONE = 0,
        WAIT = 1,
        MOVE = 2,
        IN = 3,//登場
        OUT = 4,//退場
        DEAD = 5,
        DEAD_WAIT = 6,
        DEAD_REVIVE = 7,
        HIT = 8,//のけぞり
        HIT_AIR_01 = 9,//吹き飛び初期
        HIT_AIR_02 = 10,//吹き飛び中
        HIT_AIR_03 = 11,//吹き飛び中
        HIT_AIR_04 = 12,//吹き飛び終了
        HIT_AIR_05 = 13,//吹き飛び終了
        HIT_SOUND = 14,
        HIT_QUAKE = 15,//地震
        DODGE = 16,

        WAIT_RIDER = 17,
        MOVE_RIDER = 18,
        DEAD_RIDER = 19,
        DEAD_WAIT_RIDER = 20,//デッドへのアニメ
        ATTACK_RIDER = 21,

        ATTACK_01 = 22,//Wの弱攻撃
        ATTACK_02 = 23,//Wの中攻撃
        ATTACK_03 = 24,//Wの強攻撃
        ATTACK_04 = 25,//剣弱攻撃
        ATTACK_05 = 26,//剣強攻撃
        ATTACK_CATCH = 27,

        SKILL = 28,//スキル
        SKILL_CATCH = 29,

        MUSO = 30,//夢想
        MUSO_CATCH = 31,

        EMO = 50,

        //虎徹掴み
        CAUGHT_SPEAR_SKILL_04 = 100,
        CAUGHT_PUNCH_ATTACK_05 = 101,
        CAUGHT_PUNCH_SKILL_03 = 102,
        CAUGHT_PUNCH_SKILL_04 = 103,
        CAUGHT_HEAVY_ATTACK_05 = 104,


        //他のスキル
        SKILL2 = 200,
        SKILL_CATCH2 = 201,
        SKILL3 = 202,
        SKILL_CATCH3 = 203,
    }

    #region property

    /// <summary>
    /// Null until InitSoul runs, and every soul method returns at once while it is null. Slots are
    /// set to null instead of being removed, so indices stay stable and PlaySoulSFX can reuse them.
    /// </summary>
    private ArrayList soulList;
    /// <summary>
    /// Found through the MainCamera tag on the first visible camera-shake event, then cached.
    /// </summary>
    private SmoothFollow _pCameraController = null;
    /// <summary>
    /// Channels are created by InitSound. While this is null, PlayMySound uses GameSoundManager's
    /// shared SE playback.
    /// </summary>
    private GameSound[] _pSounds;
    /// <summary>
    /// Set by CreateMySFX on first use through the "main_control" tag. The HUD slot of OnEventSFX
    /// reads it after that call.
    /// </summary>
    private ABFMainController m_pMainController;

    #endregion property


    private void Awake()
    {
    }
    void OnDestroy()
    {
        _pCameraController = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Target the souls move toward. The base class uses this transform's position.
    /// </summary>
    protected virtual Vector3 GetCurrentPos()
    {
        return transform.position;
    }
    /// <summary>
    /// Attach point for hit effects, sound channel objects, and PlayMySFX when bAP is set. The base
    /// class uses this transform.
    /// </summary>
    protected virtual Transform GetAPControl()
    {
        return transform;
    }
    /// <summary>
    /// Decides whether PlayMySound uses the requested channel index or always channel 0.
    /// </summary>
    public virtual bool IsPC()
    {
        return false;
    }
    /// <summary>
    /// Speed given to effects spawned by OnEventSFX. A value of 1 makes _SetSFXSpeed leave them as
    /// they are.
    /// </summary>
    protected virtual float GetAnimaitonSpeed()
    {
        return 1f;
    }

    /// <summary>
    /// 指定モーションのアニメーション名を取得
    /// </summary>
    protected string GetAnimationName(int take_id, int motion_id)
    {
        // The pose name goes through the BSC table to find the real take name. An unknown pose
        // gives an empty string instead of an exception, and SetAnimationState ignores an empty
        // string.
        string pose_name = CommonData.Instance.PoseTable.GetPoseName(take_id, motion_id);
        if (!CommonData.Instance.BscData.mFullDataList.ContainsKey(pose_name))
        {
            return string.Empty;
        }

        BscFullData data = CommonData.Instance.BscData.mFullDataList[pose_name];

        return data.TakeName;
    }
    protected string GetAnimationEventName(int take_id, int motion_id)
    {
        // Skips the BSC lookup that GetAnimationName performs.
        return CommonData.Instance.PoseTable.GetPoseName(take_id, motion_id);
    }

    /// <summary>
    /// エフェクトイベント
    /// </summary>
    protected void OnEventSFX(AnimationEvent evt)
    {
        // SP1 and SP2 each spawn a world effect: FP is its lifetime and a nonzero IP parents it to
        // this object. SP3 spawns an effect placed on the HUD.
        BscFrameData data = new BscFrameData();
        data.Deserialize(evt.stringParameter);

        if (!string.IsNullOrEmpty(data.SP1))
        {
            GameObject sfx = CreateMySFX(data.SP1);
            // Example: FP1 = 0 and IP1 = 2 give an effect destroyed after the 5-second default and
            // parented to this transform.
            _SetSFXPosition(sfx, data.FP1, (data.IP1 == 0) ? false : true);
            _SetSFXSpeed(sfx, GetAnimaitonSpeed());
        }
        if (!string.IsNullOrEmpty(data.SP2))
        {
            GameObject sfx = CreateMySFX(data.SP2);
            _SetSFXPosition(sfx, data.FP2, (data.IP2 == 0) ? false : true);
            _SetSFXSpeed(sfx, GetAnimaitonSpeed());
        }
        if (!string.IsNullOrEmpty(data.SP3))
        {
            GameObject sfx = CreateMySFX(data.SP3);
            // The HUD effect gets no lifetime or speed. It is moved under the HUD camera's
            // HUD_Screen child at its origin, or left where it was created if either one is
            // missing.
            if (sfx != null && m_pMainController.UIHUDCamera != null)
            {
                Transform hud_screen = m_pMainController.UIHUDCamera.transform.FindChild("HUD_Screen");
                if (hud_screen != null)
                {
                    sfx.transform.parent = hud_screen;
                    sfx.transform.localPosition = Vector3.zero;
                }
            }
        }
    }
    /// <summary>
    /// Never parents the effect. When loop is true, no destruction is scheduled, so the caller owns
    /// the returned object. Returns null for an empty name or a missing asset.
    /// </summary>
    protected GameObject OnEventSFX(string sfx_name, float lift_time, float speed, bool loop = false)
    {
        GameObject sfx = null;

        if (!string.IsNullOrEmpty(sfx_name))
        {
            sfx = CreateMySFX(sfx_name);
            _SetSFXPosition(sfx, lift_time, false, loop);
            _SetSFXSpeed(sfx, speed);
        }

        return sfx;
    }
    /// <summary>
    /// Hit effects come from the SFXPools pool rather than CreateMySFX, and are placed at the
    /// attach point facing this object's forward.
    /// </summary>
    protected void OnEventHitSFX(AnimationEvent evt)
    {
        BscFrameData data = new BscFrameData();
        data.Deserialize(evt.stringParameter);

        string sfx_name = data.SP1;
        GameObject sfx = SFXPools.Instance.GetSFX(sfx_name, 1f);
        if (sfx)
        {
            sfx.transform.position = GetAPControl().position;
            sfx.transform.forward = transform.forward;
        }
    }
    protected void OnEventHitSFX(string sfx_name)
    {
        GameObject sfx = SFXPools.Instance.GetSFX(sfx_name, 1f);
        if (sfx)
        {
            sfx.transform.position = GetAPControl().position;
            sfx.transform.forward = transform.forward;
        }
    }
    /// <summary>
    /// The controller is found once by tag and cached. A missing asset gives null, and every caller
    /// in this class checks for it.
    /// </summary>
    protected GameObject CreateMySFX(string name)
    {
        if(null == m_pMainController)        
        {
            var goMain = GameObject.FindGameObjectWithTag("main_control");
            if(goMain)
            {
                m_pMainController = goMain.GetComponent<ABFMainController>();
            }
        }

        var objTemp = m_pMainController.AssetModelObj.GetAsset(name);
        if (objTemp)
            return Instantiate(objTemp) as GameObject;

        return null;
    }
    /// <summary>
    /// A lifetime of 0 means the 5-second default, and loop true schedules no destruction. An
    /// effect with AttachBonePosition follows this object through Target and ignores is_parent. Any
    /// other effect is set once to this transform's position and facing, and follows it only if
    /// is_parent is true.
    /// </summary>
    protected void _SetSFXPosition(GameObject sfx, float destroy_time, bool is_parent, bool loop = false)
    {
        if (sfx == null)
        {
            return;
        }
        if (loop == false)
        {
            if (destroy_time == 0f)
            {
                Destroy(sfx, 5f);
            }
            else
            {
                Destroy(sfx, destroy_time);
            }
        }

        AttachBonePosition attach_pos = sfx.GetComponent<AttachBonePosition>();

        if (attach_pos)
        {
            attach_pos.Target = gameObject;
        }
        else
        {
            sfx.transform.position = transform.position;
            sfx.transform.forward = transform.forward;
            if (is_parent)
            {
                sfx.transform.parent = transform;
            }
        }
    }
    protected void _SetSFXSpeed(GameObject sfx, float speed)
    {
        // A speed of 1 is treated as no change, so each state keeps the speed the prefab gave it.
        if (sfx == null || speed == 1f)
        {
            return;
        }

        Animation[] anims = sfx.GetComponentsInChildren<Animation>();
        foreach (Animation anim in anims)
        {
            // Iterating an Animation yields its AnimationStates, so every clip on every child
            // Animation gets the speed; for example, 0.5 halves them all.
            foreach (AnimationState anim_state in anim)
            {
                anim_state.speed = speed;
            }
        }
    }
    public bool PlayMySFX(string name, float time)
    {
        return PlayMySFX(name, time, false);
    }
    /// <summary>
    /// Unlike _SetSFXPosition, time goes straight to Destroy with no 5-second default. The effect
    /// is parented to this transform, or to GetAPControl when bAP is set.
    /// </summary>
    public bool PlayMySFX(string name, float time, bool bAP)
    {
        GameObject sfx = CreateMySFX(name);
        if (sfx)
        {
            Destroy(sfx, time);
            sfx.transform.position = transform.position;
            sfx.transform.forward = transform.forward;
            Transform parent = transform.gameObject.transform;
            if (bAP)
            {
                parent = GetAPControl();
            }
            sfx.transform.parent = parent;
            return true;
        }

        return false;
    }
    /// <summary>
    /// Placed at a world position and never parented, so it does not follow this object.
    /// </summary>
    public bool PlayMySFX(string name, float destory_time, Vector3 position)
    {
        GameObject sfx = CreateMySFX(name);
        if (sfx)
        {
            Destroy(sfx, destory_time);
            sfx.transform.position = position;
            sfx.transform.forward = transform.forward;

            return true;
        }

        return false;
    }

    #region 魂特殊効果
    /// <summary>
    /// Calling this again drops the references to existing souls. Their 5-second timers still
    /// destroy them.
    /// </summary>
    protected void InitSoul()
    {
        soulList = new ArrayList();
    }

    /// <summary>
    /// The soul SFX.
    /// </summary>
    /// <param name="pos">Position.</param>
    public void PlaySoulSFX(Vector3 pos)
    {
        if (soulList == null)
        {
            return;
        }

        GameObject soul = CreateMySFX("soul");
        if (soul)
        {
            Destroy(soul, 5f);
            soul.transform.position = pos;

            bool add_soul = false;
            // Reuses the first slot that UpdateSoul or ReleaseSoulSFX set to null, and appends
            // only when no slot is free.
            for (int i = 0; i < soulList.Count; i++)
            {
                if (soulList[i] == null)
                {
                    soulList[i] = soul;
                    add_soul = true;
                    break;
                }
            }
            if (!add_soul)
            {
                soulList.Add(soul);
            }
        }
    }
    protected void UpdateSoul()
    {
        if (soulList == null)
        {
            return;
        }

        Vector3 cur_pos = GetCurrentPos();
        for (int i = 0; i < soulList.Count; i++)
        {
            GameObject soul = soulList[i] as GameObject;
            if (soul != null)
            {
                // Distance is measured on the XZ plane only. Within 0.1 units (0.01 squared), the
                // soul is destroyed after 0.1 s and its slot is freed.
                Vector3 profile = soul.transform.position - cur_pos;
                profile.y = 0f;
                if (profile.sqrMagnitude < 0.01f)
                {
                    Destroy(soul, 0.1f);
                    soulList[i] = null;
                }
                else
                {
                    Vector3 dir = cur_pos - soul.transform.position;
                    dir.y = 0f;
                    soul.transform.forward = dir;

                    // Moves 2 units per second; for example, a 0.016 s frame moves it about 0.032
                    // units, which is less than the 0.1 arrival radius.
                    float dis = 2f * Time.deltaTime;
                    soul.transform.position += soul.transform.forward * dis;
                }
            }
        }
    }
    /// <summary>
    /// Destroys live souls at once and frees their slots but keeps the list, so souls can play
    /// again without calling InitSoul.
    /// </summary>
    public void ReleaseSoulSFX()
    {
        if (soulList == null)
        {
            return;
        }

        for (int i = 0; i < soulList.Count; i++)
        {
            GameObject soul = (GameObject)soulList[i];
            if (soul != null)
            {
                Destroy(soul);
                soulList[i] = null;
            }
        }
    }
    #endregion 魂特殊効果

    /// <summary>
    /// サウンド初期化
    /// </summary>
    protected void InitSound(int channel_nums)
    {
        // Each channel is a child GameObject at the attach point, registered with
        // GameSoundManager. For a PC, OnEventSound plays SP4 on index 1, so it needs at least 2
        // channels.
        _pSounds = new GameSound[channel_nums];

        for (int i = 0; i != channel_nums; ++i)
        {
            GameObject obj = new GameObject("se");
            _pSounds[i] = obj.AddComponent<GameSound>();
            obj.transform.parent = GetAPControl();
            obj.transform.localPosition = Vector3.zero;

            GameSoundManager.Instance.Register(obj);
        }
    }

    protected void OnEventSound(AnimationEvent evt)
    {
        BscFrameData data = new BscFrameData();
        data.Deserialize(evt.stringParameter);

        string se_name = data.SP1;

        // The integer Random.Range excludes its maximum, so seed is 0, 1 or 2 with equal odds. An
        // empty SP2 or SP3 falls back to SP1; for example, if only SP1 and SP2 are set, SP1 plays
        // two times in three.
        int seed = Random.Range(0, 3);
        if (seed == 1 && !string.IsNullOrEmpty(data.SP2))
        {
            se_name = data.SP2;
        }
        else if (seed == 2 && !string.IsNullOrEmpty(data.SP3))
        {
            se_name = data.SP3;
        }

        PlayMySound(se_name, 0);
        PlayMySound(data.SP4, 1);
    }
    protected virtual void OnEventHitSound(string name)
    {
        GameSoundManager.Instance.PlaySE(name, 0f);
    }
    public void PlayMySound(string name)
    {
        PlayMySound(name, 0);
    }
    /// <summary>
    /// Non-PC objects always play on channel 0, whatever index is passed, and the last flag given
    /// to Play is their IsPC result.
    /// </summary>
    protected void PlayMySound(string name, int index)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        if (_pSounds != null)
        {
            if (IsPC())
            {
                GameSoundManager.Instance.Play(_pSounds[index], name, false, true);
            }
            else
            {
                GameSoundManager.Instance.Play(_pSounds[0], name, false, false);
            }
        }
        else
        {
            GameSoundManager.Instance.PlaySE(name, 0f);
        }
    }
    private void OnEventCameraShake(AnimationEvent evt)
    {
        // Skips the shake only when the first child Renderer is off-screen. An object with no
        // Renderer still shakes.
        Renderer pRender = gameObject.GetComponentInChildren<Renderer>();

        if (pRender != null && !pRender.isVisible)
        {
            return;
        }

        BscFrameData data = new BscFrameData();
        data.Deserialize(evt.stringParameter);

        if (_pCameraController == null)
        {
            GameObject objCamera = GameObject.FindGameObjectWithTag("MainCamera");
            if (objCamera)
            {
                _pCameraController = objCamera.GetComponent<SmoothFollow>();
            }
        }

        if (_pCameraController)
        {
            _pCameraController.DoShake((int)data.IP1, data.FP1, data.FP2, data.FP3, data.FP4, data.FP5);
        }
    }
    #region アニメーションを再生する処理を共通化用関数
    protected void SetAnimationState(string pose, int layer, WrapMode mode, bool enable)
    {
        if (string.IsNullOrEmpty(pose))
        {
            return;
        }
        // The state must exist under this name on this Animation, because its fields are set
        // without a null check.
        AnimationState anim_state = animation[pose];
        anim_state.layer = layer;
        anim_state.wrapMode = mode;
        anim_state.enabled = enable;
    }
    #endregion 
}
