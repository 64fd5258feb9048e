/*
 * Builds a modal report dialog from a prefab and fills its two texts and the OK label. Show also
 * wires the OK button for the course step, closing on click, a sound, double-click blocking and an
 * Escape key binding.
 */
using UnityEngine;

public class BattleReportDialog : MonoBehaviour
{
	public UILabel description;
	public UILabel information;
	public UILabel buttonLabel;
	public GameObject button;
	public GameObject window;
	public UILabel titleLable;
	
	public static BattleReportDialog Show(GameObject parent, string description, string information) {
		BattleReportDialog bd = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/BattleReportDialogPanel") as GameObject).GetComponent<BattleReportDialog>();
		bd.transform.localPosition = new Vector3(0f, 0f, -50f);
		bd.description.text = description;
		bd.information.text = information;
		bd.buttonLabel.text = CommonData.Instance.TranslatedString(5000014);
		
		MainUIGeneral.AddCourseButton(bd.button, "battlereportdialog", "ok");
		MainUIGeneral.AddUIButtonMessage(bd.button, bd.gameObject, "CloseWindow",UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(bd.button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(bd.button);
		
		KeyBindButton btn = bd.button.AddComponent<KeyBindButton>();
		// The key binding is initialized with the dialog object itself and the Escape key.
		btn.Initialize(bd.gameObject, KeyCode.Escape);
		
		bd.window.animation.Play("SortButtonPage_in");

		return bd;
	}
	
	void Start() {
		if(null != titleLable) {
			titleLable.text = CommonData.Instance.TranslatedString(5000331);
		}
	}
	
	/// <summary>
	/// Advances the course with the button's CourseButton, then plays the out animation.
	/// Destruction is delayed by half a second so the animation can run.
	/// </summary>
	void CloseWindow(){
		CourseManager.Instance.NextStep(button.GetComponent<CourseButton>());
		window.animation.Play("SortButtonPage_out");
		Destroy(gameObject, 0.5f);
	}
	
	void OnDestroy() {
		description = information = buttonLabel = null;
		window = null;
	}
}
