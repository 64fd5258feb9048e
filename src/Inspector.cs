/*
 * Draws an in-game debug panel with Unity's immediate-mode GUI whenever DebugMain reports the
 * Inspector as visible. The panel offers a minimized bar, a command-line view handed to
 * CommandLine.OnGUI_Default, and a scene hierarchy beside a component inspector. Each hierarchy
 * draw rebuilds the root objects, prunes destroyed or re-parented entries from the nested expand
 * state, and renders it sorted by name; clicking a node selects it for the inspector pane. The
 * inspector edits the selected Transform through text fields, toggles Behaviours, and lists other
 * components' public fields and properties by reflection. A screen-sized BoxCollider follows the
 * Lock Control toggle and shrinks to nothing while the panel is minimized.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Inspector : CDaemon<Inspector> {
	public bool minimized { get; private set; }
	public bool visible { get; private set; }
	public bool commandMode { get; private set; }
	/// <summary>
	/// Expand state of the hierarchy: each GameObject key maps to null when collapsed, or to a
	/// Dictionary&lt;GameObject, IDictionary&gt; of its children when expanded, nesting the same
	/// way to any depth.
	/// </summary>
	private Dictionary<GameObject, IDictionary> roots = new Dictionary<GameObject, IDictionary>();
	private GameObject targetGameObject = null;

	/// <summary>
	/// Text being typed into the vector fields, keyed by control name such as "P_0" or "S_2"; the
	/// keys carry no object identity, so one entry serves that axis for whichever Transform is
	/// selected.
	/// </summary>
	private Dictionary<string, string> inputs = new Dictionary<string, string>();

	private BoxCollider lockControl = null;
	/// <summary>
	/// Captured when the component is constructed, so it holds the screen size of that moment, with
	/// a depth of one unit.
	/// </summary>
	private Vector3 lockControlSize = new Vector3(Screen.width, Screen.height, 1);

	/// <summary>
	/// Index 0 is the hierarchy scroll view and index 1 is the inspector scroll view.
	/// </summary>
	private Vector2[] scrollPosition = new Vector2[2];

	/// <summary>
	/// Stays null until OnGUI_Initialize runs, and doubles as the flag that all the styles below
	/// have been built.
	/// </summary>
	private GUIStyle backgroundStyle = null;
	private GUIStyle boxStyle = null;
	private GUIStyle buttonStyle = null;
	private GUIStyle labelStyle = null;
	private GUIStyle windowStyle = null;
	private GUIStyle windowTitleStyle = null;
	/// <summary>
	/// Only its alpha is changed, through the slider, and it tints the window backgrounds.
	/// </summary>
	private Color backgroundColor = Color.white;

	private void Awake() {
		// The collider lives on its own GameObject, which is kept across scene loads and stays
		// disabled until the panel is shown.
		lockControl = new GameObject("InspectorLockControl").AddComponent<BoxCollider>();
		lockControl.size = lockControlSize;
		// Offset 100 units along negative z from its transform.
		lockControl.center = Vector3.back * 100f;
		lockControl.enabled = false;
		DontDestroyOnLoad(lockControl.gameObject);
	}
	private void OnLevelWasLoaded() {
		// After a load the collider takes the UICamera object's pose by being parented with zeroed
		// local position and rotation. Update detaches it once loading ends, and because assigning
		// a parent keeps the world pose, it stays there.
		MonoBehaviour n = FindObjectOfType(typeof(UICamera)) as MonoBehaviour;
		if (n != null) {
			lockControl.transform.parent = n.transform;
			lockControl.transform.localPosition = lockControl.transform.localEulerAngles = Vector3.zero;
			lockControl.transform.localScale = Vector3.one;
		}
	}
	private void Update() {
		// Only the transition frames act. On the first frame the Inspector becomes visible, the
		// panel opens minimized in command mode with the lock on and an opaque background. On the
		// first frame it stops being visible, the panel hides and the lock is released.
		if (DebugMain.Instance.visible == DebugMain.Visible.Inspector) {
			if (!this.visible) {
				minimized = visible = commandMode = lockControl.enabled = true;
				backgroundColor.a = 1f;
			}
		} else {
			if (this.visible) {
				visible = lockControl.enabled = false;
			}
		}

		if (lockControl.transform.parent != null && !Application.isLoadingLevel) { 
			lockControl.transform.parent = null;
		}
		// A zero size while minimized leaves the collider enabled but covering nothing.
		lockControl.size = minimized ? Vector3.zero : lockControlSize;
	}
	/// <summary>
	/// Adds each parentless Transform's GameObject as a collapsed root if it is new, keeping
	/// existing expand state, then prunes roots that no longer qualify.
	/// </summary>
	private void _RefreshRoots() {
		List<Transform> source = new List<Transform>();
		foreach (Transform transform in FindObjectsOfType(typeof(Transform))) {
			if (transform.parent == null) {
				source.Add(transform);
			}
		}

		foreach (Transform transform in source) {
			if (!roots.ContainsKey(transform.gameObject)) {
				roots[transform.gameObject] = null;
			}
		}
		_PruneTree(roots, source);
	}
	/// <summary>
	/// Walks the expand tree recursively and keeps a key only if it is still alive and among the
	/// given transforms (roots at the top, the key's current children below), so destroyed or
	/// re-parented objects drop out with their subtrees. Keys are collected first and removed after
	/// the loop because a Dictionary cannot be changed while it is being enumerated.
	/// </summary>
	private void _PruneTree(Dictionary<GameObject, IDictionary> tree, List<Transform> source) {
		if (tree == null) {
			return;
		}

		List<GameObject> foo = new List<GameObject>();
		foreach (KeyValuePair<GameObject, IDictionary> pair in tree) {
			if (pair.Key != null && source.Contains(pair.Key.transform)) {
				_PruneTree(pair.Value as Dictionary<GameObject, IDictionary>, pair.Key.transform.Cast<Transform>().ToList());
			} else {
				foo.Add(pair.Key);
			}
		}

		foreach (var key in foo) {
			tree.Remove(key);
		}
	}
	private void OnGUI_Initialize() {
		// A depth this low puts the panel above other OnGUI drawing.
		GUI.depth = int.MinValue + 1;

		// The styles copy GUI.skin, which is only available during OnGUI, so they are built here
		// on the first draw rather than in Awake.
		if (backgroundStyle == null) {
			backgroundStyle = new GUIStyle();

			boxStyle = new GUIStyle(GUI.skin.box) { 
				alignment = TextAnchor.UpperLeft,
				padding = new RectOffset(10, 10, 10, 10),
				margin = new RectOffset(5, 5, 5, 5)
			};
			buttonStyle = new GUIStyle(GUI.skin.button) { 
				alignment = TextAnchor.UpperLeft,
				wordWrap = false
			};
			labelStyle = new GUIStyle(GUI.skin.label);
			windowTitleStyle = new GUIStyle(GUI.skin.label) { contentOffset = new Vector2(0f, -5f) };
			windowStyle = new GUIStyle(GUI.skin.window) {
				padding = new RectOffset(10, 10, 0, 10),
				margin = new RectOffset(5, 5, 5, 5)
			};
		}
	}
	private void OnGUI() {
		if (!visible) {
			return;
		}

		OnGUI_Initialize ();
		if (minimized) {
			GUILayout.BeginVertical(backgroundStyle);
				OnGUI_ApplyColor(backgroundColor, () => {
					GUILayout.BeginHorizontal(windowStyle);
				});
				// Assigned every frame, so the bar stays minimized unless "+" is clicked. The
				// later buttons overwrite it, so "Command Line" expands into command mode and
				// "Inspector" expands into the hierarchy view.
				minimized = !GUILayout.Button("+", GUILayout.Width(25));
				GUILayout.Space(10);
				if (GUILayout.Button("Command Line", GUILayout.Width(120))) {
					minimized = !(commandMode = true);
				}
				if (GUILayout.Button("Inspector", GUILayout.Width(120))) {
					minimized = commandMode = false;
				}
				GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		} else {
			GUILayout.BeginVertical(backgroundStyle);
				OnGUI_ApplyColor(backgroundColor, () => {
					GUILayout.BeginHorizontal(windowStyle);
				});
				// Re-evaluated every frame as well, so it is false unless "-" is clicked.
				minimized = GUILayout.Button("-", GUILayout.Width(25));
				GUILayout.Space(10);
				// The button for the mode already shown is disabled: when commandMode is true the
				// first button is greyed, then flipping GUI.enabled enables only the second, and
				// the reverse when it is false.
				GUI.enabled = !commandMode;
					if (GUILayout.Button("Command Line", GUILayout.Width(120))) {
						commandMode = true;
					}
				GUI.enabled = !GUI.enabled;
					if (GUILayout.Button("Inspector", GUILayout.Width(120))) {
						commandMode = false;
					}
				GUI.enabled = true;

				GUILayout.Space(10);
				lockControl.enabled = GUILayout.Toggle(lockControl.enabled, " Lock Control");
				GUILayout.Space(20);
				GUILayout.Label("Background Alpha:");
				GUILayout.Space(5);
				GUILayout.BeginVertical();
					GUILayout.Space(10);
					backgroundColor.a = GUILayout.HorizontalSlider(backgroundColor.a, 0f, 1f, GUILayout.MinWidth(240));
				GUILayout.EndVertical();
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				GUILayout.BeginHorizontal(GUILayout.MaxWidth(Screen.width));
					if (commandMode) {
						// The command line is tinted through GUI.backgroundColor instead of
						// OnGUI_ApplyColor, and the previous color is restored afterwards.
						Color previousBackgroundColor = GUI.backgroundColor;
						GUI.backgroundColor = backgroundColor;
						GUILayout.BeginVertical(GUILayout.MaxWidth(Screen.width), GUILayout.MaxHeight((Screen.height / 2) - 100));
						CommandLine.OnGUI_Default();
						GUILayout.EndVertical();
						GUI.backgroundColor = previousBackgroundColor;
					} else {
						// Only the Begin call runs under the tint, so the window background takes
						// the alpha while the controls inside draw with the normal color.
						OnGUI_ApplyColor(backgroundColor, () => {
							GUILayout.BeginVertical (windowStyle, GUILayout.MaxWidth (Screen.width), GUILayout.MaxHeight (Screen.height));
						});
						OnGUI_Hierarchy();
						GUILayout.EndVertical();

						OnGUI_ApplyColor(backgroundColor, () => {
							GUILayout.BeginVertical (windowStyle, GUILayout.MaxWidth (Screen.width), GUILayout.MaxHeight (Screen.height));
						});
						OnGUI_Inspector();
						GUILayout.EndVertical();
					}
				GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		}
	}
	private void OnGUI_Hierarchy() {
		GUILayout.Label(" Hierarchy", windowTitleStyle);
		scrollPosition[0] = GUILayout.BeginScrollView(scrollPosition[0]);
		// Roots are refreshed on every draw, so new and removed scene objects show up without any
		// extra call.
		_RefreshRoots();
		OnGUI_DrawTree(roots, 0);

		// Clear GameObject selection if the hierarchy background is clicked.
		if (GUI.Button(new Rect(0, 0, Screen.width / 2, Screen.height), string.Empty, GUIStyle.none)) {
			// The tree's buttons come earlier in the same scroll view and take the click first, so
			// this runs only for clicks on empty space.
			targetGameObject = null;
		}
		GUILayout.EndScrollView();
	}
	private void OnGUI_Inspector() {
		GUILayout.Label(" Inspector", windowTitleStyle);
		if (targetGameObject == null) {
			GUILayout.Label("\tNo GameObjects selected.");
		} else {
			scrollPosition[1] = GUILayout.BeginScrollView(scrollPosition[1]);
			// The toggle's result is written back every frame, so the object's active state
			// follows the checkbox directly.
			targetGameObject.SetActive(GUILayout.Toggle(targetGameObject.activeSelf, " " + targetGameObject.name));

			foreach(Component component in targetGameObject.GetComponents<Component>()) {
				// Render each Component and it's properties.
				GUILayout.BeginVertical(boxStyle);
				// Behaviours get an enable checkbox, while other components only show their type
				// name.
				if (component as Behaviour != null) {
					(component as Behaviour).enabled = GUILayout.Toggle((component as Behaviour).enabled, " " + component.GetType().Name);
				} else {
					GUILayout.Label(component.GetType().Name);
				}

				// Matched by type name, so only components whose type is named exactly "Transform"
				// get editable position, rotation and scale rows, which reset to zero, zero and
				// one.
				if (component.GetType().Name == "Transform") {
					Transform transform = component as Transform;
					transform.localPosition = OnGUI_Vector3(transform.localPosition, "P", Vector3.zero);
					transform.localEulerAngles = OnGUI_Vector3(transform.localEulerAngles, "R", Vector3.zero);
					transform.localScale = OnGUI_Vector3(transform.localScale, "S", Vector3.one);
				} else {
					// GetFields and GetProperties return public members, and their values are
					// shown read-only through string formatting.
					if (component.GetType().GetFields().Length > 0) {
						GUILayout.Label("\t\t[Fields]");

						OnGUI_Indent(50f, () => {
							foreach(var field in component.GetType().GetFields()) {
								GUILayout.Label(string.Format("{0}: {1}", field.Name, field.GetValue(component)), labelStyle);
							}
						});
					}
					if (component.GetType().GetProperties().Length > 0) {
						GUILayout.Label("\t\t[Properties]");

						OnGUI_Indent(50f, () => {
							foreach(var property in component.GetType().GetProperties()) {
								// Don't enumerate anything with an "Obsolete" attribute.
								if (property.IsDefined(typeof(System.ObsoleteAttribute), true)) {
									continue;
								}

								// A property whose getter throws is left out silently instead of
								// stopping the rest of the list.
								try {
									GUILayout.Label(string.Format("{0}: {1}", property.Name, property.GetValue(component, null)), labelStyle);
								} catch {}
							}
						});
					}
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndScrollView();
		}
	}
	private void OnGUI_DrawTree(Dictionary<GameObject, IDictionary> tree, int depth) {
		if (tree == null) {
			return;
		}

		// Entries are copied to a list so they can be sorted by name for a stable order. The copy
		// also lets the loop below replace values in the tree, which is not allowed while
		// enumerating the Dictionary itself.
		List<KeyValuePair<GameObject, IDictionary>> foo = new List<KeyValuePair<GameObject, IDictionary>>();
		foreach(var item in tree) {
			foo.Add(item);
		}
		foo.Sort((a, b) => {
			return a.Key.name.CompareTo(b.Key.name);
		});

		foreach (KeyValuePair<GameObject, IDictionary> pair in foo) {
			// Inactive objects draw grey and the selected one draws blue. Both colors are reset to
			// white after the row, so children start uncolored.
			if (!pair.Key.activeSelf) {
				GUI.contentColor = Color.gray;
			}
			if (targetGameObject == pair.Key) {
				GUI.backgroundColor = Color.blue;
			}

			// Render the node.
			GUILayout.BeginHorizontal();
			// Each level indents 30 pixels.
			GUILayout.Space(depth * 30);

			if (pair.Key.transform.childCount > 0) {
				// NOT a terminator node...
				if (GUILayout.Button(pair.Value == null ? "+" : "-", GUILayout.Width(20))) {
					// Collapsing discards the whole subtree, so nested expansions are not
					// remembered, and expanding lists every child as collapsed. Because pair was
					// copied before the click, the recursion below still uses the old value, so
					// the change shows from the next frame.
					if (pair.Value != null) {
						// Remove all the leaf nodes when we're "folding" an tree.
						tree[pair.Key] = null;
					} else {
						// Adding all the leaf nodes when we're "expanding" an tree.
						tree[pair.Key] = new Dictionary<GameObject, IDictionary>();
						foreach(Transform child in pair.Key.transform) {
							tree[pair.Key][child.gameObject] = null;
						}
					}
				}
			} else {
				// Leaf nodes get 24 pixels in place of the 20-pixel fold button, so their names
				// line up with siblings that have one.
				GUILayout.Space(24);
			}

			var label = new GUIContent(pair.Key.name);
			if (GUILayout.Button(label, buttonStyle, GUILayout.Width(buttonStyle.CalcSize(label).x))) {
				targetGameObject = pair.Key;
				// Selecting resets the inspector scroll and clears keyboard focus, so no vector
				// field keeps stale typed text.
				scrollPosition[1] = Vector2.zero;
				GUI.FocusControl(string.Empty);
			}
			GUILayout.EndHorizontal();

			GUI.contentColor = GUI.backgroundColor = Color.white;
			OnGUI_DrawTree(pair.Value as Dictionary<GameObject, IDictionary>, depth + 1);
		}
	}
	/// <summary>
	/// Draws one row of three editable floats with a reset button and returns the resulting vector,
	/// which the caller assigns back every frame. A focused field shows the text being typed, kept
	/// in inputs, and an unfocused one shows the live value. Text that does not parse, such as "-"
	/// partway through typing -5, leaves that component unchanged while the text stays on screen.
	/// </summary>
	private Vector3 OnGUI_Vector3(Vector3 vector, string name, Vector3 reset) {
		float[] foo = new float[3];
		GUILayout.BeginHorizontal();
			if (GUILayout.Button(name, GUILayout.Width(25))) {
				vector = reset;
				GUI.FocusControl(string.Empty);
			}

			for(int i = 0; i < foo.Length; i++) {	
				GUILayout.Space(10);
				GUILayout.Label("XYZ"[i].ToString());
				var tt = string.Format("{0}_{1}", name, i);

				// The name has to be set right before the TextField so that
				// GetNameOfFocusedControl can be matched against it.
				GUI.SetNextControlName(tt);
				if (!inputs.ContainsKey(tt)) {
					inputs[tt] = vector[i].ToString();
				}
				bool be = GUI.GetNameOfFocusedControl() == tt;

				inputs[tt] = GUILayout.TextField(be ? inputs[tt] : vector[i].ToString(), GUILayout.MaxWidth(Screen.width), GUILayout.MinWidth(100));

				if (!float.TryParse(inputs[tt], out foo[i])) {
					foo[i] = vector[i];
				}
			}
		GUILayout.EndHorizontal();
		return new Vector3(foo[0], foo[1], foo[2]);
	}
	/// <summary>
	/// Draws the callback's controls inside a vertical group shifted right by the given pixels; a
	/// null callback draws nothing.
	/// </summary>
	private void OnGUI_Indent(float pixels, System.Action drawGUI) {
		if (drawGUI == null) {
			return;
		}

		GUILayout.BeginHorizontal();
		GUILayout.Space(pixels);
		GUILayout.BeginVertical();
		drawGUI();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
	}
	/// <summary>
	/// Runs the callback with GUI.color set to the given color and then restores the previous
	/// color; a null callback draws nothing.
	/// </summary>
	private void OnGUI_ApplyColor(Color color, System.Action drawGUI) {
		if (drawGUI == null) {
			return;
		}
	
		Color previous = GUI.color;
		GUI.color = color;
		drawGUI();
		GUI.color = previous;
	}
}
