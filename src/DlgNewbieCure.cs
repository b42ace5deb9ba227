/*
 * Asks the player about the NewbieCure setting. InitDlg shows the server's msg text, OK sends the
 * toggle as 1 or 0 under NewbieCure/Auto and closes, and Cancel closes without sending anything.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgNewbieCure : MonoBehaviour {

    public UIToggle tog;
    public UIButton btnOK;
    public UIButton btnCancel;
    public UILabel labMsg;

	void Start () {
        btnOK.onClick.Add(new EventDelegate(OnBtnOK));
        btnCancel.onClick.Add(new EventDelegate(OnBtnCancel));
	}

    void OnBtnOK() {
        WorldProxy.instance.SendDataToServer("NewbieCure", "Auto", tog.value ? 1 : 0);
        Object.Destroy(gameObject);
    }

    void OnBtnCancel() {
        Object.Destroy(gameObject);
    }

    public void InitDlg(JsonData json) {
        labMsg.text = (string)json["msg"];
    }
	// Update is called once per frame
	void Update () {
	
	}
}
