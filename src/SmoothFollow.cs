/*
 * Places a camera on each late update behind and above a CameraTarget object, which it advances
 * itself, so focus moves and ordinary following share one path. It also keeps the camera inside
 * bounds read from named scene colliders, eases an orthographic size toward a target, adds a shake
 * offset, and can run a one-turn orbit around the target. Start reads the bounds once; Zoom and
 * OrthoGraphicZoom change the values LateUpdate eases toward. Shake and panorama run last in
 * LateUpdate, so they adjust the freshly computed follow position instead of building on earlier
 * frames.
 */
using System;
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow")]
class SmoothFollow : MonoBehaviour
{
    private const float sTime = 0.0f; //停止的時間
    Transform target;
    private CameraTarget m_cameraTarget;

    #region 場景限制視角範圍相關參數
    private bool isUseLimitPos = false;         // 是否需要限制相機移動範圍
    private float limitLowPosX;                 // 相機位置限制
    private float limitHighPosX;                // 相機位置限制
    private float limitLowPosZ;                 // 相機位置限制
    private float limitHighPosZ;                // 相機位置限制
    /// <summary>
    /// Assigned only by SetUpLimitPos; until then, orthographic easing and the bounds stay inert.
    /// </summary>
    private Camera camera;                      // 場景相機
    /// <summary>
    /// Ortho size at the moment the bounds were read; LateUpdate widens or narrows the bounds
    /// relative to it.
    /// </summary>
    private float orgCameraOrthoSize;           // 原始的場景相機Orthographic大小
    #endregion

    #region 美術Debug設定
    public bool bArtTunning = false;            // 是否啟用美術Debug設定，啟用後會每幀去設定限制視角範圍相關參數
    #endregion

    #region 給動效顯示Move#用的參數
    /// <summary>
    /// Remaining hold time of the current shake, counted after the fade-in.
    /// </summary>
    float m_fShakeTimeCountDown;
    float m_fAmplitude;
    /// <summary>
    /// Row of m_fShakeDisturbance in use; it wraps back by 30 when it reaches 30.
    /// </summary>
    int m_iShakeCountIdx;
    bool m_bEnableShake = false;
    /// <summary>
    /// Unshaken position, refreshed on every shaking frame.
    /// </summary>
    Vector3 m_vOriginalPos;
    /// <summary>
    /// Holds an ECameraShakeMode value as an int, matching the parameter Shake takes.
    /// </summary>
    int m_eCameraShakeMode;
    float m_fAmpRatioFadeIn;
    float m_fAmpRatioFadeOut;
    float m_fTempAmplitude;
    /// <summary>
    /// Seconds between advances of m_iShakeCountIdx.
    /// </summary>
    float m_fTimePerShake;
    float m_fShakeTimeCount;
    float m_fShakeTimeFadeInCountDown;
    float m_fShakeTimeFadeOutCountDown;
    /// <summary>
    /// The enum order gives the integer codes Shake takes: 0 shakes X alone, up to 6 for all three
    /// axes.
    /// </summary>
    private enum ECameraShakeMode
    {
        SHAKE_X,
        SHAKE_Y,
        SHAKE_Z,
        SHAKE_XY,
        SHAKE_XZ,
        SHAKE_YZ,
        SHAKE_XYZ
    }
    #endregion

    public Transform Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
            // The first transform named APControl among the value and its descendants replaces it,
            // so Target may return a child of what was set.
            Transform[] found = target.GetComponentsInChildren<Transform>();
            foreach(Transform t in found)
                if(t.name == "APControl")
                {
                    target = t;
                    break;
                }
        }
    }
    /// <summary>
    /// curDistance eases toward this value instead of jumping to it.
    /// </summary>
    public float distance = 10.0f;                      // 設定視角的距離
    private float curDistance = 10.0f;                  // 控制視角距離
    public float height = 5.0f;                         // 調整相機高度
    public float heightDamping = 2.0f;                  // 調整相機高度移動平滑度
    public float rotationDamping = 3.0f;                // 調整相機旋轉移動平滑度

    /// <summary>
    /// 控制 相機拉遠拉近
    /// </summary>
    private float cameraOrthoSizeAniSpeed = 2f;
    /// <summary>
    /// Ortho size ProcessOrthoSize steps the camera toward; 0.8 is also the baseline
    /// OrthoGraphicZoom measures from.
    /// </summary>
    public float tagCameraOrthoSize = 0.8f;
    public float viewScaleTop = 1f;
    public float viewScaleButtom = 1f;
    public float viewScaleLeft = 1f;
    public float viewScaleRight = 1f;
    /// <summary>
    /// Added to the matching view scale per unit of ortho size above 0.8 in OrthoGraphicZoom.
    /// </summary>
    public float viewScaleTopDiff = 0.4f;
    public float viewScaleButtomDiff = 0.25f;
    public float viewScaleLeftDiff = 0.2f;
    public float viewScaleRightDiff = 0.2f;

    /// <summary>
    /// The cur scales ease toward these in LateUpdate. They are set only in Awake and
    /// OrthoGraphicZoom, so view scales changed by Zoom apply at the next OrthoGraphicZoom.
    /// </summary>
    private float targetScaleTop = 1f;
    private float targetScaleButtom = 1f;
    private float targetScaleLeft = 1f;
    private float targetScaleRight = 1f;
    private float curScaleTop = 1f;
    private float curScaleButtom = 1f;
    private float curScaleLeft = 1f;
    private float curScaleRight = 1f;
    /// <summary>
    /// Thirty rows of factors. _Shaking multiplies column 0 for x, 1 for y and 2 for z by the
    /// amplitude.
    /// </summary>
    private float[,] m_fShakeDisturbance =
    {
        { 1.0f,0,0.5f }
        ,{ -0.35f,0.105f,0.7f }
        ,{ 0.378f,0.908f,-0.7f }
        ,{ 0.951f,-0.309f,0.4f }
        ,{ 0.114f,-0.4f,0.3f }
        ,{ -0.76f,0.5f,0 }
        ,{ 0.49f,-0.588f,-0.3f }
        ,{ -0.73f,-0.89f,-0.4f }
        ,{ 0.669f,0.743f,0 }
        ,{ 0.08f,-0.809f,0.1f }
        ,{ 0.5f,0.866f,-0.9f }
        ,{ -0.47f,-0.114f,0.4f }
        ,{ 0.309f,0.51f,0.7f }
        ,{ -0.208f,0.28f,-0.3f }
        ,{ -0.75f,0.095f,0.8f }
        ,{ 0,0.4f,-0.2f }
        ,{ -0.104f,-0.55f,-0.7f }
        ,{ 0.308f,0.278f,0.2f }
        ,{ -0.309f,0.41f,-0.7f }
        ,{ 0.407f,0.214f,-0.3f }
        ,{ 0.5f,-0.466f,0 }
        ,{ 0.88f,-0.59f,0.6f }
        ,{ 0.369f,0.243f,-0.3f }
        ,{ -0.743f,0.269f,0.57f }
        ,{ -0.29f,-0.18f,0.32f }
        ,{ 0.86f,-0.5f,-0.42f }
        ,{ 0.24f,0.207f,0.7f }
        ,{ -0.81f,-0.79f,-0.32f }
        ,{ -0.21f,0.208f,-0.89f }
        ,{ -0.9f,-0.55f,0.4f }
    };
    void Awake()
    {
        // The CameraTarget is created here, so the FocusOn family needs Awake to have run first.
        m_cameraTarget = new CameraTarget(this);
        curDistance = distance;

        #region 解析度寬度為1136時，縮小左右視角範圍
        // At a screen width of 1136, the left and right scales shrink by 0.05 in two named levels
        // and by 0.1 otherwise, narrowing the horizontal bounds.
        if (Screen.width == 1136)
        {
            if (Application.loadedLevelName == "Fighting_05" || Application.loadedLevelName == "Fighting_06")
            { 
                viewScaleLeft -= 0.05f;
                viewScaleRight -= 0.05f;
            }
            else
            {
                viewScaleLeft -= 0.1f;
                viewScaleRight -= 0.1f;
            }
        }
        #endregion

        // Targets start at the view scales, and the cur scales, which start at 1, ease toward
        // them.
        targetScaleTop = viewScaleTop;
        targetScaleButtom = viewScaleButtom;
        targetScaleLeft = viewScaleLeft;
        targetScaleRight = viewScaleRight;
    }

    public void DoShake()//Only for Test
    {
        // Traces to mode 2 (Z only) with no fade-in, so amplitude 0.01 applies at once. It holds
        // for 0.3 s, then uses the 0.03 s default fade-out with a zero fade rate.
        DoShake(2, 0.0f, 0.3f, 0.0f, 0.01f, 0.01f);
    }

    public void DoShake(int iMode, float fFadeIn, float fDuration, float fFadeOut, float fAmp, float fFreq)
    {
        Shake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
    }

    private void ProcessOrthoSize()
    {
        if (camera == null)
        {
            return;
        }

        if (tagCameraOrthoSize == camera.orthographicSize)
        {
            return;
        }

        // Steps linearly at cameraOrthoSizeAniSpeed units per second and snaps when one step would
        // overshoot. For example, from 1.0 toward 0.8 at speed 2 with a 0.02 s frame, the size
        // becomes 0.96.
        float deltaOrthoSize = cameraOrthoSizeAniSpeed * Time.deltaTime;
        if (deltaOrthoSize > Mathf.Abs(tagCameraOrthoSize - camera.orthographicSize))
        {
            camera.orthographicSize = tagCameraOrthoSize;
        }else if (tagCameraOrthoSize > camera.orthographicSize)
        {
            camera.orthographicSize = camera.orthographicSize + deltaOrthoSize;
        }else
        {
            camera.orthographicSize = camera.orthographicSize - deltaOrthoSize;
        }
    }

    void LateUpdate()
    {
       
        if (!target)
        {
            return;
        }

        ProcessOrthoSize();

        // Calculate the current rotation angles
        Vector3 tmpPos = target.position;
        // CameraTarget is advanced here, and its position replaces the target position just read.
        // The camera therefore centers on the CameraTarget object both during focus moves and in
        // normal following.
        m_cameraTarget.Update();
        tmpPos = m_cameraTarget.position;
        float wantedHeight = tmpPos.y + height;
        // The current yaw is kept: the camera is set behind the point along that yaw and does not
        // turn toward the target's heading.
        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera 
        // on the x-z plane to:
        // distance meters behind the target
        transform.position = tmpPos;

        // Distance eases with heightDamping, like height, so changes Zoom makes to both settle at
        // the same rate.
        curDistance = Mathf.Lerp(curDistance, distance, heightDamping * Time.deltaTime);
        transform.position -= currentRotation * Vector3.forward * curDistance;

        // Set the height of the camera
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

        // Always look at the target
        transform.LookAt(tmpPos);

        if(isUseLimitPos)
        {
            // The collider bounds from SetUpLimitPos are recentered and scaled each frame rather
            // than used directly.
            float lengthSumX = limitHighPosX - limitLowPosX;    //計算場景可活動的距離
            float lengthSumZ = limitHighPosZ - limitLowPosZ;
            float posCenterX = limitLowPosX + lengthSumX / 2;
            float posCenterZ = limitLowPosZ + lengthSumZ / 2;
            // Zooming in widens the bounds. With an original size of 1.0 and a current size of
            // 0.8, the factor is 1 + 0.2 / 2 = 1.1. At three times the original size the factor
            // reaches 0, and the clamp pins the camera to the center.
            float viewScaleMultipX = 1 + (orgCameraOrthoSize - camera.orthographicSize)/ (2 * orgCameraOrthoSize);
            if(viewScaleMultipX < 0)
            {
                viewScaleMultipX = 0;
            }

            curScaleTop = Mathf.Lerp(curScaleTop, targetScaleTop, heightDamping * Time.deltaTime);
            curScaleButtom = Mathf.Lerp(curScaleButtom, targetScaleButtom, heightDamping * Time.deltaTime);
            curScaleLeft = Mathf.Lerp(curScaleLeft, targetScaleLeft, heightDamping * Time.deltaTime);
            curScaleRight = Mathf.Lerp(curScaleRight, targetScaleRight, heightDamping * Time.deltaTime);

            // The low X bound comes from the right collider, so it is scaled by curScaleRight. For
            // example, bounds 0 to 10 give center 5 and half-width 5; factor 1 and scale 0.9 then
            // give a low bound of 0.5.
            float lowPosX = posCenterX - ((lengthSumX * 0.5f) * viewScaleMultipX * curScaleRight);          // 相機可移動限制的X軸最小值
            float highPosX = posCenterX + ((lengthSumX * 0.5f) * viewScaleMultipX * curScaleLeft);          // 相機可移動限制的X軸最大值
            float lowPosZ = posCenterZ - ((lengthSumZ * 0.5f) * viewScaleMultipX * curScaleTop);            // 相機可移動限制的Z軸最小值
            float highPosZ = posCenterZ + ((lengthSumZ * 0.5f) * viewScaleMultipX * curScaleButtom);            // 相機可移動限制的Z軸最大值
            // X and Z are clamped separately; height is never clamped.
            if(transform.position.x < lowPosX)
            {
                transform.position = new Vector3(lowPosX, transform.position.y, transform.position.z);
            }
            else if(transform.position.x > highPosX)
            {
                transform.position = new Vector3(highPosX, transform.position.y, transform.position.z);
            }
            if(transform.position.z < lowPosZ)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, lowPosZ);
            }
            else if(transform.position.z > highPosZ)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, highPosZ);
            }
        }

        // Shake is applied after clamping, so its offset can take the camera past the bounds while
        // it runs.
        if (m_bEnableShake)
        {
            _Shaking();
        }

        // Runs last and, while active, overrides the placement made above.
        if (isPanorama)
        { 
            Panorama();
        }
    }

    public bool bShake
    {
        get { return m_bEnableShake; }
    }

    void _Shaking()
    {
        float deltaTime = Time.deltaTime;
        if (m_bEnableShake)
        {
            // Taken from the position LateUpdate just set, so offsets do not build up across
            // frames.
            m_vOriginalPos = transform.position;

            // With a per-shake time of -1 or more, the row advances when the accumulated time
            // reaches it; with 0.01 and a 0.016 s frame, that is every frame. Values below -1
            // advance the row every frame.
            if (m_fTimePerShake >= -1.0f)
            {
                m_fShakeTimeCount += deltaTime;
                if (m_fShakeTimeCount >= m_fTimePerShake)
                {
                    m_iShakeCountIdx++;
                    m_fShakeTimeCount = 0;
                }
            }
            else
            {
                m_iShakeCountIdx++;
            }

            if (m_iShakeCountIdx >= 30)
            {
                m_iShakeCountIdx -= 30;
            }

            // Phases run in order: fade-in raises the amplitude by m_fAmpRatioFadeIn per second,
            // hold keeps it, and fade-out lowers it. For example, amplitude 0.2 over a 0.5 s
            // fade-in gives 0.4 per second and reaches 0.2 as the fade-in ends.
            if (m_fShakeTimeFadeInCountDown > 0.0f)
            {
                m_fShakeTimeFadeInCountDown -= deltaTime;
                m_fAmplitude += m_fAmpRatioFadeIn * deltaTime;
            }
            else if (m_fShakeTimeFadeInCountDown <= 0.0f && m_fShakeTimeCountDown > 0.0f)
            {
                m_fShakeTimeCountDown -= deltaTime;
            }
            else if (m_fShakeTimeCountDown <= 0.0f)
            {
                m_fShakeTimeFadeOutCountDown -= deltaTime;
                m_fAmplitude -= m_fAmpRatioFadeOut * deltaTime;
            }

            Vector3 v3Pos;
            v3Pos = new Vector3();
            switch (m_eCameraShakeMode)
            {
                case (int)ECameraShakeMode.SHAKE_X:
                    v3Pos.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_Y:
                    v3Pos.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_Z:
                    v3Pos.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XY:
                    v3Pos.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
                    v3Pos.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XZ:
                    v3Pos.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
                    v3Pos.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_YZ:
                    v3Pos.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
                    v3Pos.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
                    break;
                case (int)ECameraShakeMode.SHAKE_XYZ:
                    v3Pos.x = m_fShakeDisturbance[m_iShakeCountIdx, 0] * m_fAmplitude;
                    v3Pos.y = m_fShakeDisturbance[m_iShakeCountIdx, 1] * m_fAmplitude;
                    v3Pos.z = m_fShakeDisturbance[m_iShakeCountIdx, 2] * m_fAmplitude;
                    break;
            }

            // Once every countdown is used up, the shake switches itself off and leaves the camera
            // at the unshaken position.
            if (m_fShakeTimeFadeInCountDown > 0.0f)
            {
                v3Pos = v3Pos + m_vOriginalPos;
            }
            else if (m_fShakeTimeCountDown > 0.0f)
            {
                v3Pos = v3Pos + m_vOriginalPos;
            }
            else if (m_fShakeTimeFadeOutCountDown > 0.0f)
            {
                v3Pos = v3Pos + m_vOriginalPos;
            }
            else
            {
                m_fAmplitude = 0;
                m_bEnableShake = false;
                v3Pos = m_vOriginalPos;
            }

            transform.position = v3Pos;
        }
    }

    void Shake(int eCameraShakeMode, float fTimeInSecFadeIn, float fTimeInSec, float fTimeInSecFadeOut, float fAmplitude, float fTimePerShake)
    {
        m_bEnableShake = true;
        m_vOriginalPos = transform.position;
        m_eCameraShakeMode = eCameraShakeMode;
        m_fTempAmplitude = fAmplitude;
        m_fTimePerShake = fTimePerShake;

        // Without fade-in, the full amplitude applies at once. With fade-in, m_fAmplitude is not
        // reset, so it rises from its current value, which is zero after a finished shake.
        if (fTimeInSecFadeIn <= 0.0f)
        {
            m_fAmplitude = m_fTempAmplitude;
        }

        if (fTimeInSecFadeIn <= 0.0f)
        {
            m_fAmpRatioFadeIn = 0.0f;
        }
        else
        {
            m_fAmpRatioFadeIn = m_fTempAmplitude / fTimeInSecFadeIn;
        }

        if (fTimeInSecFadeOut <= 0.0f)
        {
            m_fAmpRatioFadeOut = 0.0f;
        }
        else
        {
            m_fAmpRatioFadeOut = m_fTempAmplitude / fTimeInSecFadeOut;
        }

        m_fShakeTimeFadeInCountDown = fTimeInSecFadeIn; //fade in
        m_fShakeTimeCountDown = fTimeInSec; //hold

        // A zero fade-out still gets 0.03 s with no fade rate, so the full amplitude lasts that
        // much longer before the shake ends.
        if (fTimeInSecFadeOut != 0.0f)
        {
            m_fShakeTimeFadeOutCountDown = fTimeInSecFadeOut;
        }
        else
        {
            m_fShakeTimeFadeOutCountDown = 0.03f;//fade out

        }

    }

    /// <summary>
    /// 子角色出招拉近判斷
    /// </summary>
    /// <returns></returns>
    public bool IsZooming()
    {
        // True only while bounds are active and the ortho size has not yet reached
        // tagCameraOrthoSize.
        if (!isUseLimitPos)
        {
            return false;
        }

        if (tagCameraOrthoSize == camera.orthographicSize)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 子角色出招拉遠拉近設定函數
    /// </summary>
    /// <param name="fLength">
    /// 高度和距離的長度，合理範圍(min:7.0f max:9.0f)
    /// 若需要超過範圍，需要再斟酌視角範圍的設定
    /// </param>
    public void Zoom(float fLength)
    {
        // Distance and height take the same value, and LateUpdate eases toward both.
        distance = fLength;
        height = fLength;

        // At fLength 6, all four scales are 1. At 7.5, top becomes 0.45, bottom 1.35, and left and
        // right 0.92.
        viewScaleTop = 1 - (fLength - 6f) * 0.55f / 1.5f;
        viewScaleButtom = 1 + (fLength - 6f) * 0.35f / 1.5f;
        viewScaleLeft = 1 - (fLength - 6f) * 0.08f / 1.5f;
        viewScaleRight = 1 - (fLength - 6f) * 0.08f / 1.5f;
    }

    public void OrthoGraphicZoom(float fLength,float speed)
    {
        if (!camera.isOrthoGraphic)
        {
            return;
        }
        // ProcessOrthoSize reads the new size and speed on later frames.
        tagCameraOrthoSize = fLength;
        cameraOrthoSizeAniSpeed = speed;

        // Each target scale grows with ortho size above 0.8: at 1.3, top gains 0.2, bottom 0.125,
        // and left and right 0.1.
        targetScaleTop = viewScaleTop + (tagCameraOrthoSize - 0.8f) * viewScaleTopDiff;
        targetScaleButtom = viewScaleButtom + (tagCameraOrthoSize - 0.8f) * viewScaleButtomDiff;
        targetScaleLeft = viewScaleLeft + (tagCameraOrthoSize - 0.8f) * viewScaleLeftDiff;
        targetScaleRight = viewScaleRight + (tagCameraOrthoSize - 0.8f) * viewScaleRightDiff;

    }

    void Start()
    {
        // Bounds are read once here; Update repeats the read only while bArtTunning is set.
        SetUpLimitPos();
    }

    /// <summary>
    /// 設定場景視角邊界
    /// </summary>
    void Update()
    {
        if (bArtTunning)
        {
            SetUpLimitPos();
        }            
    }

    /// <summary>
    /// 設定場景視角邊界
    /// </summary>
    public void SetUpLimitPos()
    {
        // Any missing scene object or camera ends the call early, leaving the earlier bounds and
        // isUseLimitPos as they were.
        GameObject gSceneDefault = GameObject.Find("Scene_Default");
        if (gSceneDefault == null)
        {
            return;
        }        
        
        Transform tColliderRoot = gSceneDefault.transform.Find("Collider");
        if (tColliderRoot == null)
        {
            return;
        }

        Transform tColliderLeft = tColliderRoot.Find("Cube Left");
        if (tColliderLeft == null)
        {
            return;
        }

        Transform tColliderTop = tColliderRoot.Find("Cube Top");
        if (tColliderTop == null)
        {
            return;
        }

        Transform tColliderRight = tColliderRoot.Find("Cube Right");
        if (tColliderRight == null)
        {
            return;
        }

        Transform tColliderBottom = tColliderRoot.Find("Cube Bottom");
        if (tColliderBottom == null)
        {
            return;
        }

        camera = this.GetComponent<Camera>();
        if (camera == null)
        {
            return;
        }

        orgCameraOrthoSize = camera.orthographicSize;

        float frustumAdjust = 0f;
        float ivhRatio = 16.0f / 9.0f;
        // Screens narrower than 16:9 push the side colliders apart and widen the X range. At 4:3
        // the ratio gap is about 0.444, so an ortho size of 5 moves each side about 2.22 units.
        float screenRatio = Screen.width / (float)Screen.height;
        if (ivhRatio > screenRatio)
        {
            frustumAdjust = camera.orthographicSize * (ivhRatio - screenRatio);
        }

        // The collider objects themselves are moved, so each call, including every frame while
        // bArtTunning is set, moves them by the adjustment again.
        tColliderRight.transform.position = new Vector3(tColliderRight.transform.position.x - frustumAdjust, tColliderRight.transform.position.y, tColliderRight.transform.position.z);
        tColliderLeft.transform.position = new Vector3(tColliderLeft.transform.position.x + frustumAdjust, tColliderRight.transform.position.y, tColliderRight.transform.position.z);
        
        limitLowPosX = tColliderRight.position.x;
        limitHighPosX = tColliderLeft.position.x;
        limitLowPosZ = tColliderTop.position.z;
        // The far Z bound sits half the bottom collider's Z scale plus 1 below its Z position,
        // plus curDistance as it stands when this runs.
        limitHighPosZ = tColliderBottom.position.z - (tColliderBottom.localScale.z / 2 + 1.0f) + curDistance;
        isUseLimitPos = true;
    }

    public void FocusOn(Transform destTransform, bool bGoBack)
    {
        FocusOn(destTransform, null, bGoBack);
    }
    /// <summary>
    /// Forwards to CameraTarget; with bGoBack false, the destination also becomes this camera's
    /// Target.
    /// </summary>
    public void FocusOn(Transform destTransform, Action fnCallback,bool bGoBack)
    {
        m_cameraTarget.FocusOn(destTransform,fnCallback,bGoBack);
    }

    public void DirectFocusOn(Transform destTransform)
    {
        m_cameraTarget.DirectFocusOn(destTransform);
    }

    public bool IsFocus()
    {
        return m_cameraTarget.IsFocus();
    }

    public void SetWaitingTerm(float time)
    {
        m_cameraTarget.SetWaitingTerm(time);
    }

    #region 全景相關參數
    /// <summary>
    /// Set by StartPanorama and cleared in the End state; while it is set, LateUpdate calls
    /// Panorama each frame.
    /// </summary>
    private bool isPanorama = false;
    private enum State
    {
        None,
        StartStop,
        Panorama,
        EndStop,
        End
    }

    private State state;

    /// <summary>
    /// Pose saved by StartPanorama and restored in the End state.
    /// </summary>
    private Vector3 position;
    private Quaternion quaternion;
    private float pHeight;
    private float pDistance;
    private Vector3 pOffset;
    private float pTime;
    private float anglePerSecond;
    private System.Action callback;
    #endregion

    /// <summary>
    /// 透過相機(翻轉90度為天)環繞玩家角色＆回原位
    /// </summary>
    private void SetupPanoramaCamera(float angle)
    {
        // Places the camera pHeight along the target's forward and pDistance against its up. It
        // then orbits by angle around the world up axis through the target, looks at the target,
        // and adds pOffset after aiming.
        transform.position = target.position + target.forward * pHeight - target.up * pDistance;
        transform.RotateAround(target.position, Vector3.up, angle);
        transform.LookAt(target);
        transform.position += pOffset;
    }

    /// <param name="pHeight">相機高度</param>
    /// <param name="pDistance">相機與操控角色的距離</param>
    /// <param name="pOffset">相機偏移量</param>
    /// <param name="pTime">環繞時間</param>
    /// <param name="callback">結束時的Callback函數</param>
    public void StartPanorama(float pHeight, float pDistance, Vector3 pOffset, float pTime, System.Action callback)
    {
        // Ignored while an orbit is running, so a second call neither restarts it nor replaces its
        // callback.
        if (isPanorama) return;
        this.pHeight = pHeight;
        this.pDistance = pDistance;
        this.pOffset = pOffset;
        this.pTime = pTime;
        this.callback = callback;
        // One full turn over pTime: 4 seconds gives 90 degrees per second.
        anglePerSecond = 360f / pTime;

        isPanorama = true;
        position = transform.position;
        quaternion = transform.rotation;
        SetupPanoramaCamera(0);
        state = State.StartStop;
    }
    /// <summary>
    /// Only ever lowered or reset to zero, so each stop state lasts a single frame.
    /// </summary>
    private float _sTime;

    private void Panorama()
    {
        switch (state)
        {
            case State.StartStop:
                _sTime -= Time.deltaTime;
                if (_sTime < 0.0f)
                {
                    _sTime = 0;
                    state = State.Panorama;
                }
                SetupPanoramaCamera(0);
                break;

            case State.Panorama:
                // The angle counts down from a full turn: with pTime 4, after 1 second the angle
                // is 3 × 90 = 270 degrees.
                pTime -= Time.deltaTime;
                if (pTime < 0.0f)
                {
                    state = State.EndStop;
                    SetupPanoramaCamera(0);
                }
                else
                {
                    SetupPanoramaCamera(pTime * anglePerSecond);
                }
                break;

            case State.EndStop:
                _sTime -= Time.deltaTime;
                if (_sTime < 0.0f)
                {
                    _sTime = 0;
                    state = State.End;
                }
                SetupPanoramaCamera(0);
                break;

            case State.End:
                // Clearing the flag stops LateUpdate from calling Panorama, so End runs once. The
                // callback is not cleared, but the next StartPanorama replaces it.
                isPanorama = false;
                transform.position = position;
                transform.rotation = quaternion;
                if (callback != null)
                {
                    callback();
                }
                break;
        }
    }


}
