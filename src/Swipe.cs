/*
 * Tracks the first touch, or the mouse when there is no touch, once per frame and turns its motion
 * into a gesture state: began, moved, stationary, a one-frame swipe in one of four directions,
 * then ended. Positions are flipped so y grows downward, velocities are in pixels per second
 * averaged over the last five frames, and thresholds are set in inches and scaled by the screen's
 * dpi. Listeners on eventHandler are called only when the state changes, and never for the change
 * back to none. Console commands registered with CommandLine toggle debug logging and adjust the
 * two thresholds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Swipe : CDaemon<Swipe> {
	/// <summary>
	/// Order matters, because swiped and Update test swipe_up through swipe_right as a contiguous
	/// range.
	/// </summary>
	public enum states { none, touch_began, touch_moved, touch_stationary, swipe_up, swipe_down, swipe_left, swipe_right, touch_ended }
	private Queue<Vector2> velocities = new Queue<Vector2>();
	private Vector2 stayPosition = new Vector2();
	private float currentTime = 0f;
	/// <summary>
	/// In inches per second; at the fallback 132 dpi, a swipe needs more than 264 pixels per
	/// second.
	/// </summary>
	private float minSwipeSpeed = 2f;
	/// <summary>
	/// In inches; at 132 dpi, the pointer must move more than 13.2 pixels from stayPosition to
	/// count as moved.
	/// </summary>
	private float minMoveDist = 0.1f;
	/// <summary>
	/// Screen.dpi is zero when the platform cannot report it, so 132 is used instead.
	/// </summary>
	private float dpi = Screen.dpi > 0f ? Screen.dpi : 132f;
	private float lastMovedTime = 0f;
	private bool guiMouseUp = false;
	private bool focusChanged = false;
	private bool debug = false;
	public event Action<Swipe> eventHandler = null;
	public states state { get; private set; }
	public Vector2 startPosition { get; private set; }
	public Vector2 currentPosition { get; private set; }
	public Vector2 velocity { get; private set; }
	public Vector2 averageVelocity { get; private set; }
	public Vector2 swipeVelocity { get; private set; }
	/// <summary>
	/// Degrees in the flipped coordinates: 0 is rightward, 90 downward and -90 upward, with results
	/// between -180 and 180.
	/// </summary>
	public float swipeAngle { get { return Mathf.Atan2(swipeVelocity.y, swipeVelocity.x) * Mathf.Rad2Deg; } }
	public bool swiped { get { return state >= states.swipe_up && state <= states.swipe_right; } }
	private void Awake() {
		useGUILayout = false;

		eventHandler += (Swipe o) => {
			// Events do not receive state changes to 'states.none'.
			if (debug) {
				// Magnitudes are rounded to whole numbers and followed by their direction. An
				// extra line break after touch_ended separates gestures in the log.
				UnityEngine.Debug.Log(string.Format("[{0}]  <size=12>sPos:{1}, pos:{2}, vel:{3:0.}{4}, aVel:{5:0.}{6}, swp:{7:0.}{8}, {9:0.}°</size>{10}",  
					o.state, 
					o.startPosition, 
					o.currentPosition, 
					o.velocity.magnitude, o.velocity.normalized,
					o.averageVelocity.magnitude, o.averageVelocity.normalized,
					o.swipeVelocity.magnitude, o.swipeVelocity.normalized, o.swipeAngle,
					o.state == states.touch_ended ? "\n" : string.Empty));
			}
		};
		// Command names match case-insensitively. The handler returns true for the three names it
		// handles and false for anything else. A value that Convert.ToSingle cannot read logs the
		// exception message and leaves the setting unchanged.
		CommandLine.commandHandler += (string[] cmd) => {
			if (cmd[0].ToLower() == "swipe") {
				UnityEngine.Debug.Log("swipe debug " + ((debug = !debug) ? "on" : "off"));
			} else if (cmd[0].ToLower() == "swipespeed") {
				if (cmd.Length == 2) {
					try {
						UnityEngine.Debug.Log("minSwipeSpeed = " + (minSwipeSpeed = System.Convert.ToSingle(cmd[1])) );
					} catch (System.Exception ee) {
						UnityEngine.Debug.Log(ee.Message);
					}
				} else {
					UnityEngine.Debug.Log("Usage: SwipeSpeed minSwipeSpeed");
				}
			} else if (cmd[0].ToLower() == "movedist") {
				if (cmd.Length == 2) {
					try {
						UnityEngine.Debug.Log("minMoveDist = " + (minMoveDist = System.Convert.ToSingle(cmd[1])) );
					} catch (System.Exception ee) {
						UnityEngine.Debug.Log(ee.Message);
					}
				} else {
					UnityEngine.Debug.Log("Usage: MoveDist minMoveDist");
				}
			} else {
				return false;
			}
			return true;
		};
	}
	private void Update() {
		states before = state;
		Vector2 previousPosition = currentPosition;
		currentPosition = ((Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition));
		// With y flipped, positive y means downward, which is why a positive y swipe becomes
		// swipe_down.
		currentPosition = new Vector2(currentPosition.x, Screen.height - currentPosition.y);
		Vector2 positionDelta = currentPosition - previousPosition;
		float previousTime = currentTime;
		currentTime = Time.realtimeSinceStartup;
		float timeDelta = currentTime - previousTime;
		// This is the velocity of this frame alone; the queue below keeps the last five so that
		// averageVelocity smooths over short jitters.
		velocity = positionDelta / timeDelta;
		velocities.Enqueue(velocity);
		while (velocities.Count > 5) {
			velocities.Dequeue();
		}

		Vector2 sumVelocity = Vector2.zero;
		foreach (Vector2 value in velocities) {
			sumVelocity += value;
		}
		// The queue always holds at least the velocity just added, so the division never divides
		// by zero.
		averageVelocity = sumVelocity / velocities.Count;

		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0)) {
			// Initialize tracking variables...
			stayPosition = currentPosition;
			startPosition = currentPosition;
			velocity = averageVelocity = swipeVelocity = Vector2.zero;
			velocities.Clear();
			state = states.touch_began;
		} else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetMouseButtonUp(0) || guiMouseUp || focusChanged) {
			// Calculate Swipe velocity... and Reset state...

			// Use the Touch Velocity if it is faster than the averageVelocity.
			swipeVelocity = velocity;
			// Example: a final velocity of (0, -100) with an average of magnitude 400 gives (0,
			// -400), a fast upward swipe in the last direction moved. If the last velocity is
			// zero, the average is used unchanged.
			if (averageVelocity.magnitude > velocity.magnitude) {
				// Use the averageVelocity extrapolated to the last know movement of the Touch.
				swipeVelocity = velocity.magnitude > 0 ? averageVelocity.magnitude * velocity.normalized : averageVelocity;
			}

			// A focus change always ends the gesture as touch_ended, never as a swipe. When |x|
			// equals |y|, the vertical branch wins.
			if (swipeVelocity.magnitude > minSwipeSpeed * dpi && !focusChanged) {
				if (Mathf.Abs(swipeVelocity.x) > Mathf.Abs(swipeVelocity.y)) {
					state = swipeVelocity.x > 0f ? states.swipe_right : states.swipe_left;
				} else {
					state = swipeVelocity.y > 0f ? states.swipe_down : states.swipe_up;
				}
			} else {
				state = states.touch_ended;
			}
		} else if (state == states.touch_began || state == states.touch_stationary) {
			// Determine sufficient Move distance...
			if ((currentPosition - stayPosition).magnitude > minMoveDist * dpi) {
				state = states.touch_moved;
				lastMovedTime = currentTime;
			} else {
				state = states.touch_stationary;
			}
		} else if (state == states.touch_moved) {
			// Any movement refreshes lastMovedTime. After half a second with none, the state
			// returns to stationary and stayPosition is re-anchored, so a further move must cover
			// the full distance again.
			lastMovedTime = positionDelta.magnitude > 0 ? currentTime : lastMovedTime;

			// Allow for Brief Hesitation...
			if (currentTime - lastMovedTime > 0.5f) {
				state = states.touch_stationary;
				stayPosition = currentPosition;
			}
		} else if (state >= states.swipe_up && state <= states.swipe_right) {
			// A swipe state lasts exactly one frame, then becomes touch_ended, and becomes none on
			// the frame after that.
			state = states.touch_ended;
		} else {
			state = states.none;
		}

		if (before != state) {
			if (state != states.none && eventHandler != null) {
				eventHandler(this);
			}
		}
	
		// Both flags act for a single frame only.
		guiMouseUp = focusChanged = false;
	}
	/// <summary>
	/// Runs as a coroutine, and only in the editor, setting focusChanged one frame after a focus
	/// change so that a later Update ends any gesture without a swipe.
	/// </summary>
	private IEnumerator OnApplicationFocus() {
		if (Application.isEditor) {
			yield return null;
			focusChanged = true;
		}
	}
}
