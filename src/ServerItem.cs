/*
 * Renders one server entry: assigning ServerInfo hides the item for null, otherwise shows it and
 * fills a name label and a type label from the info.
 */
using UnityEngine;

public class ServerItem : MonoBehaviour {

    public UILabel serverName;
    public UILabel serverType;

    private LoginPage.ServerInfo serverInfo = null;
    public LoginPage.ServerInfo ServerInfo {
        get {
            return serverInfo;
        }
        set {
            serverInfo = value;

            // Assigning null deactivates the entry; a later non-null assignment reactivates it
            // before the labels are filled.
            if (serverInfo == null) {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            // For id 3 and name "Alpha" this shows "3.Alpha".
            serverName.text = serverInfo.id.ToString() + "." + serverInfo.name;
            // A non-empty option replaces the status text but leaves the label colour as it was;
            // statuses other than New, Low and High change neither text nor colour.
            if (!string.IsNullOrEmpty(serverInfo.option)) {
                serverType.text = serverInfo.option;
            } else {
                if (serverInfo.status == LoginPage.ServerInfo.Status.New) {
                    serverType.text = CommonData.Instance.TranslatedLocalString(301);
                    serverType.color = new Color(0.0f, 1.0f, 0.0f, 1.0f);
                } else if (serverInfo.status == LoginPage.ServerInfo.Status.Low) {
                    serverType.text = CommonData.Instance.TranslatedLocalString(302);
                    serverType.color = new Color(0.8627451f, 0.5882353f, 0.0f, 1.0f);
                } else if (serverInfo.status == LoginPage.ServerInfo.Status.High) {
                    serverType.text = CommonData.Instance.TranslatedLocalString(303);
                    serverType.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                }
            }
        }
    }

    void Start() {
	
    }
	
    void Update() {
	
    }

}
