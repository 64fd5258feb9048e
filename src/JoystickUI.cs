/*
 * Drives an on-screen joystick from touches. Each frame, Update looks for a touch that starts
 * within mLengthLimit world units of the knob's resting point, which is the parent position plus
 * the starting local position. It then moves the knob to follow that finger, clamped to the same
 * radius. The knob's local x and y are stored as the input direction, which GetMove returns only
 * while a finger is held. LateUpdate snaps the knob back to local zero whenever no finger owns it.
 * OnPress sets up panel bounds and a drag plane, but only when not paused.
 */
using UnityEngine;


// 搖桿
// --方向
// --代表攻打一二三, 跳躍
// --滑鼠 觸控
// 以事件傳送
// 搖桿修改
// 往中時不可能沒有輸入, 因為中央會持續輸入0
public class JoystickUI: IgnoreTimeScale
{
    // Joystick 中心物件
	public Transform target;		

	public float mLengthLimit = 0.2f;           // 上限方向
	private Vector2 mInputDirection = new Vector2();
	/// <summary>
	/// A value of -1 means no finger currently owns the joystick.
	/// </summary>
	private int iTouchFigherID = -1;


	public Vector3 scale = Vector3.one;
	public float scrollWheelFactor = 0;
	public bool restrictWithinPanel = false;

	Plane mPlane;
	Vector3 mLastPos;
	UIPanel mPanel;
	Vector3 mMomentum = Vector3.zero;
	bool mPressed = false;
	public float momentumAmount = 35f;
	Bounds mBounds;
	bool mDragging = false;
	bool mIsMoving = false;
    Vector3 mPosOrg = new Vector3();

	void OnDestroy()
	{
		
		mPanel = null;
		// 釋放此物件參考
		MRelease.ClearAllObjectPoint(this);
	}
	
	void Start ()
	{
		if (target)
		{
			// The resting point is captured once here and used as the center for both the hit test
			// and the clamp.
			mPosOrg = target.localPosition;
		}
	}
	
	/// <summary>
	/// Ensure we have a panel to work with.
	/// </summary>
	void FindPanel ()
	{
		mPanel = (target != null) ? UIPanel.Find(target,false) : null;
		
		if (mPanel == null)
		{
			// Without a panel there are no bounds to restrict against.
			restrictWithinPanel = false;
		}
	}
	
	void Update ()
	{
		UpdateControll();
	}
	
	void OnPress (bool pressed)
	{
		if (enabled && gameObject.activeSelf && target != null && !PauseController.Instance.IsPauseGame && !PauseController.Instance.IsPauseInput)
		{
			mPressed = pressed;
			
			if (pressed)
			{	//如果有觸碰到區域
				if (restrictWithinPanel && mPanel == null) FindPanel();
				if (restrictWithinPanel) mBounds = NGUIMath.CalculateRelativeWidgetBounds(mPanel.cachedTransform, target);

				// 該物件會加一個Component = SpringPosition, 其會影響位置
				mMomentum = Vector3.zero;
				
				SpringPosition sp = target.GetComponent<SpringPosition>();
				// A SpringPosition would otherwise keep pulling the knob toward its own target
				// while the player controls it.
				if (sp != null) sp.enabled = false;
				
				mLastPos = UICamera.lastHit.point;
				Transform t = UICamera.currentCamera.transform;
				// The plane passes through the hit point and faces back along the panel's
				// rotation, or along the camera's rotation if there is no panel.
				mPlane = new Plane((mPanel != null ? mPanel.cachedTransform.rotation : t.rotation) * Vector3.back, mLastPos);

                // 讓嚐試走到該點
                gotoTouchPosition();
            }
		}
	}

	void UpdateControll()
	{
        // 檢查手指
        if (Input.touchCount > 0)
        {
            // This stays true unless the owned finger is found still touching, which releases
            // ownership when the finger lifts or the touch is canceled.
            bool bCheck = true;
            // 要取下一個手指, 先把已經取得finishID清掉
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == iTouchFigherID)
                {
                    if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                        bCheck = false;
                }
            }

            // bCheck TRUE 表示原本的手指已結束或不存在, 需重新配置
            // bCheck FALSE的時候, 表示原本的手指仍在觸碰中
            if (bCheck == true)
            {
                // 重新配置
                iTouchFigherID = -1;
                mIsMoving = false;
            }

			if(iTouchFigherID < 0)
			{
				// 取得手指
				foreach (Touch touch in Input.touches)
				{
                    // 算最小點
                    var touchPos = target.parent.position + mPosOrg;
                    Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(touch.position);
                    // 延伸一點不可以有碰撞
                    var len = pos - touchPos;

					// 檢查點位置
					if(len.magnitude < mLengthLimit)
					{
                        // 紀錄選取到的fingerID
						iTouchFigherID = touch.fingerId;
						mIsMoving = true;					// 不管遙控器有沒有移動, 一但控制條被按下了, ismove就true
					}
				}
			}
		}
		else
		{
			iTouchFigherID = -1;
			mIsMoving = false;
		}


		// 有對的Touch再走, 要監聽 position
		if(iTouchFigherID > -1)
		{
			foreach (Touch touch in Input.touches)
			{
				// 找出有對應的Touch
				if(touch.fingerId == iTouchFigherID)
				{
					if(touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
					{
						// 在半徑內滑動
						Vector3 touchPos = target.parent.position + mPosOrg;
						Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(touch.position);
						// 延伸一點不可以有碰撞
						var len = pos - touchPos;
						if(len.magnitude > mLengthLimit)
						{
							// With mLengthLimit 0.2 and a finger 0.5 units to the right,
							// len.normalized is (1,0), so the knob sits 0.2 units right of center.
							pos = touchPos + len.normalized * mLengthLimit;
						}
						target.position = pos;

						// 取得位移量
						mInputDirection.x = target.localPosition.x;
						mInputDirection.y = target.localPosition.y;

						// Only the first matching touch is applied each frame.
						break;
					}
				}
			}
		}
	}
	
    private bool gotoTouchPosition()
    {
        return false;
    }
	
	void OnDrag (Vector2 delta)
	{
		if (enabled && gameObject.activeSelf && target != null && gotoTouchPosition())
		{
			if (!mDragging) mDragging = true;
		}
	}

	public Vector2 GetMove()
	{
		// This hides a stale direction left over after the finger lifts.
		if(mIsMoving)
			return mInputDirection;
		return Vector2.zero;
	}

	public bool IsMoving
	{
		get { return mIsMoving;}
	}

	public void Stop()
	{
		// This clears only the direction. A held finger writes a new value again on its next Began
		// or Moved phase, while a stationary finger keeps it at zero.
		mInputDirection = Vector2.zero;
	}

	// 當Event經過判斷後不需要移動時, 把Joystick拉回中心
	void LateUpdate()
	{
		// LateUpdate runs after Update, so a finger lifted this frame re-centers the knob in the
		// same frame.
		if (!mIsMoving)
			target.localPosition = Vector3.zero;
	}
}
