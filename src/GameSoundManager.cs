/*
 * Plays game audio through GameSound players, reached through a singleton that Instance creates on
 * demand. Awake builds one player for music and one shared player for UI sounds. Each play method
 * lazily finds the ABFMainController on the object tagged "main_control" and loads clips from its
 * AssetModelObj. PlayBGM crossfades between music players, PlayUISE reuses the single UI player,
 * and Play throttles repeats across players added with Register. PlayOneShot makes a throwaway
 * player that destroys itself when done, and PlaySE recycles per-name pools kept in m_mapSE; each
 * play method checks a mute flag first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSoundManager : MonoBehaviour
{
    // bgm
    private GameSound _pBGMPlayer;
    // ui se
    private GameSound _pUISEPlayer;

    public bool _bMusicMuted;
    public bool _bSoundMuted;

    // dup
    private int _iMaxDuplicate = 5;
    /// <summary>
    /// Players counted by _CheckList; destroyed entries read as null under Unity's equality, and
    /// Register reuses their slots.
    /// </summary>
    private List<GameObject> _liAudio = new List<GameObject>();
    // main controller
    private ABFMainController _pMainController;
    // singleton
    private static GameSoundManager _pInstance = null;

    /// <summary>
    /// Cap on players per name in m_mapSE; at 1, each name has a single player that PlaySE
    /// restarts.
    /// </summary>
    private int m_iMaxSE = 1;
    /// <summary>
    /// Maps each sound name to the players PlaySE created for it, all parented under this manager.
    /// </summary>
    private Dictionary<string, List<GameObject> > m_mapSE = new Dictionary<string, List<GameObject> >();

    /// <summary>
    /// Whose character sounds a character plays: the player's side or the enemy's. Each value is
    /// the number of sound channels CharAnimation.Init gives such a character: a player's character
    /// plays on channels 0 and 1, an enemy on channel 0 (AnimationHandler.PlayMySound).
    /// </summary>
    public enum SFXType
    {
        CHARACTER_SELF = 2,
        CHARACTER_ENEMY = 1,
    }

    void Awake()
    {
        // bgm player
        var music_player = new GameObject("BGM");
        // Neither player is parented under the manager; the music player is replaced by PlayBGM,
        // while the UI player is assigned only here.
        _pBGMPlayer = music_player.AddComponent<GameSound>();
        music_player.transform.localPosition = Vector3.zero;
        // ui se player
        var sound_player = new GameObject("UISE");
        _pUISEPlayer = sound_player.AddComponent<GameSound>();
        sound_player.transform.localPosition = Vector3.zero;
    }

    void OnDestroy()
    {
        _liAudio.Clear();
        foreach(List<GameObject> se in m_mapSE.Values)
        {
            se.Clear();
        }
        m_mapSE.Clear();
        _pMainController = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// singleton interface.
    /// </summary>
    public static GameSoundManager Instance
    {
        get
        {
            // The instance is assigned only here, and AddComponent runs Awake at once, so the
            // returned manager already has its two players.
            if (_pInstance == null)
            {
                GameObject obj = new GameObject("GameSoundManager");
                _pInstance = obj.AddComponent<GameSoundManager>();
            }
            return _pInstance;
        }
    }

    /// <summary>
    /// !!!加入sound list管理!!!
    /// </summary>
    public void Register(GameObject se)
    {
        // Fills the first slot whose object is gone, so the list does not grow with destroyed
        // players; otherwise appends.
        for (int i = 0; i != _liAudio.Count; ++i)
        {
            if (_liAudio[i] == null)
            {
                _liAudio[i] = se;
                return;
            }
        }
        _liAudio.Add(se);
    }

    /// <summary>
    /// 播放背景音樂
    /// </summary>
    public void PlayBGM(string name, bool loop = true)
    {
		// Music mute only blocks new music; a track already playing keeps playing.
		if( Instance._bMusicMuted )
		{
			return;
		}
		
        if (_pMainController == null)
        {
            GameObject main_ctrller_objecct = GameObject.FindGameObjectWithTag("main_control");
            if (main_ctrller_objecct)
            {
                _pMainController = main_ctrller_objecct.GetComponent<ABFMainController>();
            }
        }

        if (_pMainController == null)
        {
            return;
        }

        string path = "Sound/bgm/" + name;
        // Skipped above if no main controller was found, as Play and PlaySE also do.
        AudioClip clip = _pMainController.AssetModelObj.GetAsset(path) as AudioClip;
        if (clip == null)
        {
            return;
        }

        // Reactivated because Stop leaves the player inactive.
        _pBGMPlayer.gameObject.SetActive(true);

        // 音樂正在播放時
        if (_pBGMPlayer.Player.isPlaying)
        {
            // 正在播放就不更換
            if (_pBGMPlayer.Player.clip.name == name)
            {
                return;
            }

            // The old player fades to zero in its own Update and then stops; the new one starts at
            // volume 0 and rises to 1, giving roughly a one-second crossfade.
            _pBGMPlayer.FadeOut();

            // 使用新的Player播放，舊的物件會自動清除
            var bgm_gameobject = new GameObject("BGM");
            _pBGMPlayer = bgm_gameobject.AddComponent<GameSound>();
            _pBGMPlayer.Play(clip, 0, loop);
            _pBGMPlayer.FadeIn();

            bgm_gameobject.transform.localPosition = Vector3.zero;
        }
        else
        {
            _pBGMPlayer.Play(clip, 1, loop);
        }
    }

    /// <summary>
    /// 停止背景音樂
    /// </summary>
    public void StopBGM()
    {
        // Stops only the current music player; a player still fading out from a crossfade runs on
        // until its volume reaches 0.
        _pBGMPlayer.Stop();
    }

    /// <summary>
    /// 播放UI音效
    /// </summary>
    public GameSound PlayUISE(string name, bool loop = false)
    {
        if (_pMainController == null)
        {
            GameObject main_ctrller_objecct = GameObject.FindGameObjectWithTag("main_control");
            if (main_ctrller_objecct)
            {
                _pMainController = main_ctrller_objecct.GetComponent<ABFMainController>();
            }
        }

        if (_pMainController == null)
        {
            return null;
        }

        string path = "Sound/SE/" + name;
        AudioClip clip = _pMainController.AssetModelObj.GetAsset(path) as AudioClip;
        // Mute is checked after the lookup, so a muted call still fetches the clip; null is
        // returned whenever nothing plays.
        if (clip == null || _bSoundMuted)
        {
            return null;
        }

        _pUISEPlayer.gameObject.SetActive(true);
        // Every UI sound shares this one player, so a new call replaces any UI sound still
        // playing; callers get that shared player back.
        _pUISEPlayer.Play(clip, 1, loop);

        return _pUISEPlayer;
    }

    public GameSound PlayUISE(AudioClip soundClip, bool loop = false)
    {
        if (_pMainController == null)
        {
            GameObject main_ctrller_objecct = GameObject.FindGameObjectWithTag("main_control");
            if (main_ctrller_objecct)
            {
                _pMainController = main_ctrller_objecct.GetComponent<ABFMainController>();
            }
        }

        // Needs no asset lookup; only the clip and the sound mute decide whether it plays.
        AudioClip clip = soundClip;
        if (clip == null || _bSoundMuted)
        {
            return null;
        }

        _pUISEPlayer.gameObject.SetActive(true);
        _pUISEPlayer.Play(clip, 1, loop);

        return _pUISEPlayer;
    }

    /// <summary>
    /// 播放攻击音效
    /// </summary>
    public void Play(GameSound player, string name, bool loop, bool force = false)
    {
        if (_pMainController == null)
        {
            GameObject main_ctrller_objecct = GameObject.FindGameObjectWithTag("main_control");
            if (main_ctrller_objecct)
            {
                _pMainController = main_ctrller_objecct.GetComponent<ABFMainController>();
            }
        }

        if (player == null || _bSoundMuted || _pMainController == null || _pMainController.AssetModelObj == null)
        {
            return;
        }

        AudioClip clip = _pMainController.AssetModelObj.GetAsset(name) as AudioClip;

        if (clip == null)
        {
            return;
        }
        player.gameObject.SetActive(true);

        // force skips the duplicate check and the delay and plays at once.
        if (force)
        {
            player.Play(clip, 1, loop);
            player.gameObject.name = clip.name;
            return;
        }

        // Only players added with Register are counted, matched by object name against name as
        // passed in.
        int iCount = _CheckList(name);

        // Staggers copies of the same sound: iCount 0 plays at once (a delay under 0.05 seconds),
        // iCount 2 waits 0.1 seconds, and at iCount 5 the sound is dropped.
        if (iCount < _iMaxDuplicate)
        {
			player.Play(clip, 1, loop, 0.05f * iCount);
            player.gameObject.name = clip.name;
        }
    }

    /// <summary>
    /// 播放攻击音效
    /// </summary>
    public void PlayOneShot(string name, Vector3 pos)
    {
        if (_pMainController == null)
        {
            GameObject main_ctrller_objecct = GameObject.FindGameObjectWithTag("main_control");
            if (main_ctrller_objecct)
            {
                _pMainController = main_ctrller_objecct.GetComponent<ABFMainController>();
            }
        }

        AudioClip clip = _pMainController.AssetModelObj.GetAsset(name) as AudioClip;
        if (clip == null || _bSoundMuted)
        {
            return;
        }

        // Not registered or pooled; SetDestroy(true) makes Stop destroy the object once Update
        // sees the clip has ended.
        GameObject go = new GameObject("SE");
        go.transform.localPosition = pos;
        GameSound player = go.AddComponent<GameSound>();

        player.Play(clip, 1, false);
        player.SetDestroy(true);
    }

    /// <summary>
    /// Counts active registered players named name whose clip is set and whose playback time is
    /// under 0.2 seconds; a delayed player not yet started has time 0 and counts too. The loop
    /// stops once the count passes _iMaxDuplicate, so the result is at most 6.
    /// </summary>
    private int _CheckList(string name)
    {
        int iCount = 0;

        foreach (GameObject go in _liAudio)
        {
            if (go == null || !go.activeSelf || go.name != name )
            {
                continue;
            }

            GameSound player = go.GetComponent<GameSound>();
            AudioSource source = player.Player;
            if (source.clip == null)
            {
                continue;
            }
           
            if (source.time < 0.2f)
            {
                iCount += 1;
                if (iCount > _iMaxDuplicate)  
                {
                    break;
                }
            }
        }

        return iCount;
    }
    /// <summary>
    /// 播放攻击音效
    /// </summary>
    /// 
    ///fDelay 單位是"秒"
    ///
    public void PlaySE(string name, float fDelay)
    {
        if ( Instance._bSoundMuted )
        {
            return;
        }

         if (_pMainController == null)
        {
            GameObject main_ctrller_objecct = GameObject.FindGameObjectWithTag("main_control");
            if (main_ctrller_objecct)
            {
                _pMainController = main_ctrller_objecct.GetComponent<ABFMainController>();
            }
        }

         if (_pMainController == null || _pMainController.AssetModelObj == null)
         {
             return;
         }
 
        // Pooling per name: with no entry, make a pool with one new child player; with room under
        // m_iMaxSE, add one; when full, reuse an idle player (clip cleared by Stop) or else
        // restart the one furthest into its playback.
        List<GameObject> gameobjects;
        if (m_mapSE.TryGetValue(name, out gameobjects))
        {
            if (gameobjects.Count < m_iMaxSE)
            {
                GameObject go = new GameObject(name);
                GameSound player = go.AddComponent<GameSound>();
                if (player != null)
                {
                    go.transform.parent = gameObject.transform;
                    AudioClip clip_temp = _pMainController.AssetModelObj.GetAsset(name) as AudioClip;
                    // The new object joins the pool only if the clip loaded; otherwise it is
                    // destroyed, so the pool holds no silent players.
                    if (clip_temp != null)
                    {
                        player.Play(clip_temp, 1, false,fDelay);
                        gameobjects.Add(go);
                    }
                    else
                    {
                        Destroy(go);
                    }
                }
            }
            else
            {
                // use_player tracks the pooled player with the largest playback time; finding an
                // idle one plays it directly and clears use_player so the restart below is
                // skipped.
                GameSound use_player = null;
                foreach (GameObject go in gameobjects)
                {
                    GameSound player = go.GetComponent<GameSound>();
                    if (player != null)
                    {
                        if (player.Player.clip == null)
                        {
                            AudioClip clip_temp = _pMainController.AssetModelObj.GetAsset(name) as AudioClip;
                            if (clip_temp != null)
                            {
                                player.gameObject.SetActive(true);
                                player.Play(clip_temp, 1, false,fDelay);
                            }
                            use_player = null;
                            break;
                        }

                        if (use_player != null)
                        {
                            // Example: with times 0.3 and 1.2, the 1.2-second player ends up
                            // chosen.
                            if (use_player.Player.time < player.Player.time)
                            {
                                use_player = player;
                            }
                        }
                        else
                        {
                            use_player = player;
                        }
                    }
                }

                if (use_player != null)
                {
                    AudioClip clip_temp = _pMainController.AssetModelObj.GetAsset(name) as AudioClip;
                    if (clip_temp != null)
                    {
                        use_player.gameObject.SetActive(true);
                        use_player.Play(clip_temp, 1, false,fDelay);
                    }

                }
            }
        }
        else
        {
            gameobjects = new List<GameObject>();

            GameObject go = new GameObject(name);
            GameSound player = go.AddComponent<GameSound>();
            if (player != null)
            {
                go.transform.parent = gameObject.transform;
                AudioClip clip_temp = _pMainController.AssetModelObj.GetAsset(name) as AudioClip;
                // The map entry is added only with a loaded clip, so a missing clip leaves no
                // entry and the next call tries again.
                if (clip_temp != null)
                {
                    player.Play(clip_temp, 1, false,fDelay);
                    gameobjects.Add(go);
                    m_mapSE.Add(name, gameobjects);
                }
                else
                {
                    Destroy(go);
                }
            }
            else
            {
                Destroy(go);
            }
        }
    }
}
