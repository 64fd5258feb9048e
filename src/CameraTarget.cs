/*
 * Moves a separate GameObject carrying the AudioListener between the camera's normal follow target
 * and a focus point; SmoothFollow places the camera from this object's position each frame.
 * FocusOn or DirectFocusOn starts a sequence that Update advances one frame at a time: travel to
 * the destination, wait there, travel back, then resume following and run the finish callback
 * once. While m_parentTransform is set, the object copies that transform's position every frame;
 * it is cleared while travelling.
 */
using System;
using UnityEngine;

class CameraTarget
{
    private enum State
    {
        Normal,
        GoingTo,
        Waiting,
        GoingBack
    }

    Transform m_transform;
    Transform m_destTransform;
    Transform m_parentTransform;

    /// <summary>
    /// Defaults to Normal, so a new instance follows the controller's Target from its first Update.
    /// </summary>
    State m_state;
    float m_fWaitingEndTime;
    float m_fMaxSpeed = 10.0f;
    float m_fWaitingTerm = 1.5f;
    float m_fSetWaitingTerm = 1.5f;
    bool m_bIsMoving;
    bool m_bGoBack = true;

    System.Action m_fnOnFinish; // the logic when camera finish.
    GameObject m_instance = new GameObject("CameraTargetObj");
    SmoothFollow m_cameraConroller;

    ABFMainController pMainController = null;

    public CameraTarget(SmoothFollow cameraController)
    {
        m_cameraConroller = cameraController;
        m_transform = m_instance.transform;
        m_transform.Rotate(new Vector3(0, 180, 0));
        m_instance.AddComponent<AudioListener>();
    }

    public Transform transform
    {
        get
        {
            return m_transform;
        }
    }

    public Vector3 position
    {
        get
        {
            return m_transform.position;
        }
    }

    public void Update()
    {
        if (m_parentTransform != null)
        {
            m_transform.position = m_parentTransform.position;
        }

        if (m_bIsMoving)
        {
            if (m_destTransform != null)
            {
                m_transform.position = Vector3.MoveTowards(m_transform.position, m_destTransform.position, m_fMaxSpeed * Time.deltaTime);
                // Movement ends once within 0.00001 units. At 10 units per second, a 5-unit trip
                // takes about half a second.
                m_bIsMoving = (m_transform.position - m_destTransform.position).magnitude > 0.00001f;
            }
            else
            {
                m_bIsMoving = false;
            }
        }

        switch (m_state)
        {
            case State.GoingTo:
                if (!m_bIsMoving)
                {
                    m_state = State.Waiting;
                    // SetWaitingTerm only takes effect here, at the next arrival.
                    m_fWaitingTerm = m_fSetWaitingTerm;
                    m_destTransform.SendMessage("CameraFocusYou", SendMessageOptions.DontRequireReceiver);
                    // Uses real time, so the wait is not affected by time scaling.
                    m_fWaitingEndTime = Time.realtimeSinceStartup + m_fWaitingTerm;
                    _AttachTo(m_destTransform);
                }
                break;
            case State.Waiting:
                // The wait cannot end while the main controller reports AVG mode.
                if (!GetMainController.AVGMode && Time.realtimeSinceStartup > m_fWaitingEndTime)
                {
                    m_state = State.GoingBack;
                    if (m_bGoBack)
                    {
                        _MoveTo(m_cameraConroller.Target);
                    }
                    else
                    {
                        // Without go-back, FocusOn already made the destination the controller's
                        // Target, so nothing moves and the next frame reaches Normal.
                        m_bGoBack = true;
                    }
                }
                break;
            case State.GoingBack:
                if (!m_bIsMoving)
                {
                    m_state = State.Normal;
                    _PauseGameControl(false);
                }
                break;
            case State.Normal:
                // Reattaches every frame while Normal, so a change to the controller's Target is
                // picked up.
                _AttachTo(m_cameraConroller.Target);
                if (m_fnOnFinish != null)
                {
                    m_fnOnFinish();
                    m_fnOnFinish = null;
                }
                break;
        }
    }

    public void FocusOn(Transform destTransform, Action fnCallback,bool bGoBack)
    {
        m_bGoBack = bGoBack;
        if (!bGoBack)
        {
            m_cameraConroller.Target = destTransform;   //特殊用法
        }
        m_fnOnFinish = fnCallback;

        m_state = State.GoingTo;
        _MoveTo(destTransform);
    }

    public bool IsFocus()
    {
        if (m_state == State.Waiting)
        {
            return true;
        }
        return false;
    }

    public void DirectFocusOn(Transform destTransform)
    {
        m_state = State.GoingTo;
        m_destTransform = destTransform;
        m_transform.position = m_destTransform.position;
        // The object is already at the destination, so the next Update finds no distance left and
        // enters Waiting. The callback and the go-back flag keep their earlier values.
        m_bIsMoving = true;
        _AttachTo(null);
    }

    public void SetWaitingTerm(float time)
    {
        m_fSetWaitingTerm = time;
    }

    void _MoveTo(Transform destTansform)
    {
        m_destTransform = destTansform;

        m_bIsMoving = true;    // make camera move to new destination.

        _AttachTo(null);        // detach from parent while moving.
        _PauseGameControl(true);
    }

    void _AttachTo(Transform parent)
    {
        m_parentTransform = parent;
    }

    ABFMainController GetMainController
    {
        get
        {
            // The lookup repeats on every access until an object tagged main_control is found.
            if (pMainController == null)
            {
                GameObject pMainCtrlObj = GameObject.FindGameObjectWithTag("main_control");
                if (pMainCtrlObj)
                    pMainController = pMainCtrlObj.GetComponent<ABFMainController>();
            }
            return pMainController;
        }
    }

    void _PauseGameControl(bool bPause)
    {
        
    }

}
