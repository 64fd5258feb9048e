/*
 * Scrolls its transform along one axis in response to swipe events from the CDaemon<Swipe>
 * singleton, within the screen area given by frame and pivot. A touch that starts there and moves
 * runs OnDragged, which follows the finger; a swipe runs OnSwiped, which coasts with decelerating
 * velocity. Each of these, and Move, ends by starting OnReposition. OnReposition springs the
 * content back inside its limits or snaps it to a multiple of segment. The dragged and sliding
 * flags let each loop stop as soon as the other motion begins.
 */
using UnityEngine;
using System.Collections;

public class Scroller : MonoBehaviour {
	public bool horizontal;
	/// <summary>
	/// Snap step in local units; 0 or less disables snapping.
	/// </summary>
	public float segment;

	/// <summary>
	/// Content size; the scroll range is Mathf.Max(width, frame.width) minus frame.width.
	/// </summary>
	[Range(0f, Mathf.Infinity)]
	public float width = 640f;
	[Range(0f, Mathf.Infinity)]
	public float height = 480f;
	public Rect frame = new Rect(0, 0, 640f, 480f);
	public TextAnchor pivot = TextAnchor.MiddleCenter;

	/// <summary>
	/// Captured in Awake; every limit is measured from these.
	/// </summary>
	private Vector3 orgPosition;
	private Vector3 orgLocalPosition;
	private Vector3 velocity;
	/// <summary>
	/// Deceleration and maxSpeed are in screen units and are converted to world units in OnSwiped.
	/// </summary>
	private float deceleration = 3000f;
	private float maxSpeed = 10000f;
	private float inaccuracy = 0.01f;

	private Camera uiCamera;

	private Texture2D testTexture;

	public bool vertical {
		get { return !horizontal; }
	}

	public bool dragged{ private set; get; }
	public bool sliding{ private set; get; }
	public bool locked{ set; get; }

	#region 外部出界檢查
	private bool outOfLeft {
		get { return horizontal && transform.localPosition.x - orgLocalPosition.x > 0f; }
	}

	private bool outOfRight {
		// With width 1000 and frame.width 640, this is true once the offset drops below -360.
		get { return horizontal && transform.localPosition.x - orgLocalPosition.x + Mathf.Max(width, frame.width) < frame.width; }
	}

	private bool outOfTop {
		get { return vertical && - (transform.localPosition.y - orgLocalPosition.y) > 0f; }
	}

	private bool outOfBottom {
		get { return vertical && - (transform.localPosition.y - orgLocalPosition.y) + Mathf.Max(height, frame.height) < frame.height; }
	}

	private bool isOutside { get { return outOfLeft || outOfRight || outOfTop || outOfBottom; } }
	#endregion

	private Rect debugFrame {
		get {
			Rect f = frame;
			Vector3 d = transform.localPosition - orgLocalPosition;
			f.x -= f.width * (pivot.ToString().Contains("Right")?1f:(pivot.ToString().Contains("Center")?0.5f:0f)) + d.x;
			f.y -= f.height * (pivot.ToString().Contains("Lower")?1f:(pivot.ToString().Contains("Middle")?0.5f:0f)) - d.y;
			return f;
		}
	}

	public static bool debug = false;

	private Rect? _boundary = null;
	/// <summary>2D 畫面中的邊界長方形區域，並非世界坐標</summary>
	public Rect boundary {
		get {
			// Computed on first access and reused afterwards unless debug is set, so it reflects
			// the transform at that moment.
			if(_boundary == null || debug) {
				Vector3 d = transform.localPosition - orgLocalPosition;
				// frame y is negated and the scroll offset is subtracted, then the pivot shift
				// moves the point to the frame's top-left corner.
				Vector3 local2d = new Vector3(frame.x, - frame.y, 0) - d;

				local2d.x -= frame.width * (pivot.ToString().Contains("Right")?1f:(pivot.ToString().Contains("Center")?0.5f:0f));
				local2d.y += frame.height * (pivot.ToString().Contains("Lower")?1f:(pivot.ToString().Contains("Middle")?0.5f:0f));

				Vector3 points3d = transform.TransformPoint(local2d.x, local2d.y, 0);
				Vector3 points2d = uiCamera.WorldToScreenPoint(points3d);
				// Screen y is flipped to top-down GUI coordinates for the Rect.
				Vector3 center = new Vector3(points2d.x, Screen.height - points2d.y, 0);
				Vector3 base3d = uiCamera.WorldToScreenPoint(transform.TransformPoint(Vector3.zero));
				// The frame's width and height are measured as screen lengths along the local
				// axes.
				var w = (uiCamera.WorldToScreenPoint(transform.TransformPoint(frame.width * Vector3.right)) - base3d).magnitude;
				var h = (uiCamera.WorldToScreenPoint(transform.TransformPoint(frame.height * Vector3.up)) - base3d).magnitude;
				_boundary = new Rect(center.x, center.y, w, h);
			}
			return _boundary.Value;
		}
	}

	private void Awake() {
		orgPosition = transform.position;
		orgLocalPosition = transform.localPosition;
		// The camera is taken from the children of the transform's root.
		uiCamera  = transform.root.gameObject.GetComponentInChildren<Camera>();
		CDaemon<Swipe>.Instance.eventHandler += SwipeHandler;
		StartCoroutine(Test());
	}

	private void OnDestroy() {
		if(!CDaemon<Swipe>.isQuitting) {
			CDaemon<Swipe>.Instance.eventHandler -= SwipeHandler;
		}
	}

	private void SwipeHandler(Swipe o) {
		if(locked || !boundary.Contains(o.startPosition)) return;
		// A drag starts on the first move, or on a new touch during a slide; the slide loop exits
		// once dragged is set.
		if((!dragged && o.state == Swipe.states.touch_moved) || (sliding && o.state == Swipe.states.touch_began)) {
			StartCoroutine(OnDragged());
		} else if(o.swiped) {
			StartCoroutine(OnSwiped());
		}
	}

	private IEnumerator OnDragged() {
		dragged = true;
		Vector2 pos = CDaemon<Swipe>.Instance.startPosition;
		while(dragged && (CDaemon<Swipe>.Instance.state >= Swipe.states.touch_began && CDaemon<Swipe>.Instance.state <= Swipe.states.touch_moved)) {
			// Out of bounds the drag is damped to a quarter, so a 40-pixel finger move shifts the
			// content 10 pixels.
			Vector3 offset = (CDaemon<Swipe>.Instance.currentPosition - pos) * (isOutside ? 0.25f : 1f);
			pos = CDaemon<Swipe>.Instance.currentPosition;
			offset.x *= horizontal ? 1 : 0;
			offset.y *= vertical ? -1 : 0;
			// Subtracting the converted origin turns a screen-space delta into a world-space
			// delta.
			transform.position += uiCamera.ScreenToWorldPoint(offset) - uiCamera.ScreenToWorldPoint(Vector3.zero);
			yield return null;
		}
		if(!sliding) {
			velocity = Vector3.zero;
		}
		dragged = false;
		StartCoroutine(OnReposition());
	}

	private IEnumerator OnSwiped() {
		sliding = true;
		dragged = false;
		// The swipe velocity is added to any current velocity, so repeated swipes accelerate the
		// content.
		Vector3 vel = CDaemon<Swipe>.Instance.swipeVelocity;
		vel.x *= horizontal ? 1 : 0;
		vel.y *= vertical ? -1 : 0;
		vel = Vector3.ClampMagnitude(vel, maxSpeed);
		// [特殊狀況處理]
		// 用滑動來取消原來的初速度
		if((vel.normalized + velocity.normalized) == Vector3.zero) {
			velocity = Vector3.zero;
		}
		velocity += uiCamera.ScreenToWorldPoint(vel) - uiCamera.ScreenToWorldPoint(Vector3.zero);
		float worldDeceleration = (uiCamera.ScreenToWorldPoint(deceleration * Vector3.right) - uiCamera.ScreenToWorldPoint(Vector3.zero)).magnitude;
		while(velocity.magnitude > 0f && !dragged) {
			// With worldDeceleration 5, velocity 2 and deltaTime 0.02, velocity becomes 1.9; out
			// of bounds the factor of 100 zeroes it at once.
			velocity = Mathf.Max(0f, velocity.magnitude - worldDeceleration * (isOutside ? 100 : 1) * Time.deltaTime) * velocity.normalized;
			transform.position += velocity * Time.deltaTime;
			yield return null;
		}
		sliding = false;
		StartCoroutine(OnReposition());
	}

	private IEnumerator OnReposition() {
		Vector3 repositionVelocity = Vector3.zero;
		while(!dragged && !sliding) {
			Vector3 targetPosition = transform.localPosition;
			// Bounds are checked in the order left, right, top, bottom, and snapping applies only
			// when none is exceeded; with orgX 0, width 1000 and frame.width 640, out of right
			// gives target x -360.
			if(outOfLeft) targetPosition.x = orgLocalPosition.x;
			else if(outOfRight) targetPosition.x = orgLocalPosition.x - Mathf.Max(width, frame.width) + frame.width;
			else if(outOfTop) targetPosition.y = orgLocalPosition.y;
			else if(outOfBottom) targetPosition.y = orgLocalPosition.y + Mathf.Max(height, frame.height) - frame.height;
			else if(segment > 0f) {
				// C# % keeps the dividend's sign; with segment 100, x -230 snaps to -200 and x
				// -270 snaps to -300, while y 130 snaps to 100 and y 170 snaps to 200.
				float shift = (horizontal ? targetPosition.x : targetPosition.y) % segment;
				if(horizontal)
					targetPosition.x += shift > 0.5f * -segment ? -shift : -segment - shift;
				else
					targetPosition.y += shift < 0.5f * segment ? -shift : segment - shift;
			}
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref repositionVelocity, 0.1f);
			// Within 0.01 of the target the position is set exactly and the loop ends.
			if ((transform.localPosition - targetPosition).magnitude <= inaccuracy) {
				transform.localPosition = targetPosition;
				break;
			}
			yield return null;
		}
	}

	public void Move(float distance) {
		// The coroutine is started by name so that this stop cancels a previous Move.
		StopCoroutine("_Move");
		StartCoroutine("_Move", (object)distance);
	}
	
	private IEnumerator _Move(float distance) {
		Vector3 moveVelocity = Vector3.zero;
		Vector3 targetPosition = transform.localPosition;
		if(horizontal)
			targetPosition.x += distance;
		else
			targetPosition.y += distance;
		
		// Stops early if a drag or slide begins, then repositions.
		while(!dragged && !sliding && (transform.localPosition - targetPosition).magnitude  > inaccuracy) {
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref moveVelocity, 0.1f);
			yield return null;
		}
		
		StartCoroutine(OnReposition());
	}
	
	
	
	private IEnumerator Test() {
		// Runs only in the editor, drawing a 10-by-10 grid over the content size and the frame
		// outline in red.
		while(Application.isEditor) {
			Vector3 offset = transform.localPosition - orgLocalPosition;
			float xMin = orgLocalPosition.x + debugFrame.x + offset.x;
			float xMax = xMin + width;
			float yMin = orgLocalPosition.y + debugFrame.y - offset.y;
			float yMax = yMin + height;
			float w = width / 10;
			float h = height / 10;
			for(float i = 0; i <= 10; i ++) {
				Debug.DrawLine(transform.TransformPoint(xMin + w * i, -yMax, 0), transform.TransformPoint(xMin + w * i, -yMin, 0), Color.white);
				Debug.DrawLine(transform.TransformPoint(xMin, -yMin - h * i, 0), transform.TransformPoint(xMax, -yMin - h * i, 0), Color.white);
			}
			Debug.DrawLine(transform.TransformPoint(debugFrame.xMin, - debugFrame.yMin, 0), transform.TransformPoint(debugFrame.xMax, - debugFrame.yMin, 0), Color.red);
			Debug.DrawLine(transform.TransformPoint(debugFrame.xMax, -debugFrame.yMin, 0), transform.TransformPoint(debugFrame.xMax, -debugFrame.yMax, 0), Color.red);
			Debug.DrawLine(transform.TransformPoint(debugFrame.xMax, -debugFrame.yMax, 0), transform.TransformPoint(debugFrame.xMin, - debugFrame.yMax, 0), Color.red);		
			Debug.DrawLine(transform.TransformPoint(debugFrame.xMin, - debugFrame.yMax, 0), transform.TransformPoint(debugFrame.xMin, - debugFrame.yMin, 0), Color.red);
			yield return null;
		}
		
	}
	
	private void OnGUI() {
		if(!debug) return;
		// The 2-by-2 texture is created once; its stripes show the scroll orientation.
		testTexture = testTexture? testTexture : new Texture2D(2, 2);
		testTexture.SetPixels(horizontal?
			new Color[] { Color.black, Color.white, Color.black, Color.white } :
			new Color[] { Color.black, Color.black, Color.white, Color.white }
		);
		testTexture.Apply();
		
		Vector3 base3d = uiCamera.WorldToScreenPoint(transform.TransformPoint(Vector3.zero));
		var w = (uiCamera.WorldToScreenPoint(transform.TransformPoint(width * Vector3.right)) - base3d).magnitude;
		var h = (uiCamera.WorldToScreenPoint(transform.TransformPoint(height * Vector3.up)) - base3d).magnitude;
		Vector3 offset = transform.position - orgPosition;
		var center = uiCamera.WorldToScreenPoint(offset) - uiCamera.WorldToScreenPoint(Vector3.zero);
		GUI.BeginGroup(boundary, GUI.skin.box);
		
		GUI.DrawTexture(new Rect(center.x, -center.y, w, h), testTexture);
		
		GUI.EndGroup();
		
		GUILayout.BeginArea(new Rect(150, 20, 640, 480));
		GUILayout.Label(string.Format("Velocity: {0}", velocity));
		GUILayout.Label(string.Format("{0}{1}", dragged ? "Dragged... " : string.Empty, sliding ? "Sliding..." : string.Empty));
		GUILayout.Label(string.Format("{0}{1}{2}{3}", outOfLeft?"OutOfLeft ":string.Empty, outOfRight?"OutOfRight ":string.Empty, outOfTop?"OutOfTop ":string.Empty, outOfBottom?"OutOfBottom":string.Empty));
		GUILayout.EndArea();
	}

}
