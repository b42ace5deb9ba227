/*
 * Lets the player report another role with checked reasons and free text. InitDlg parses the role
 * from the JSON string under "param" and puts its name in the title. Commit sends "ReportOther"
 * with the role, the reason indexes and the typed text, then closes; Cancel closes without
 * sending. InitDlg has to run before Commit, since role is set only there.
 */
using LitJson;
using UnityEngine;
using DaldeDor;

public class DlgReportOtherRole : MonoBehaviour
{
    public UILabel labTitle;
    public UIToggle[] togs;
    public UIInput inputOtherReason;
    public UIButton btnCommit;
    public UIButton btnCancel;

    EntityIdData role;

    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate( () =>
        {
            Destroy(gameObject);
        }));
        btnCommit.onClick.Add(new EventDelegate(OnBtnCommit));
    }

    void OnBtnCommit()
    {
        // The reported role as the chat's report sends it, the indexes of the checked reasons
        // and the typed reason.
        JsonData data = new JsonData();
        data["role"] = role.ToJsonData();
        JsonData reasons = new JsonData();
        // Forcing the array type keeps "reasons" an array even when no toggle is checked.
        reasons.SetJsonType(JsonType.Array);
        for (int i = 0; i < togs.Length; i++)
        {
            if (togs[i].value)
            {
                // Reasons are sent as toggle indexes in order, e.g. with the first and third
                // checked the array is [0, 2].
                reasons.Add(i);
            }
        }
        data["reasons"] = reasons;
        data["other"] = inputOtherReason.value;
        WorldProxy.instance.SendDataToServer("ReportOther", data);
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void InitDlg(JsonData json)
    {
        JsonData jsonRole = JsonMapper.ToObject((string)json["param"]);
        role = new EntityIdData();
        role.FromJsonData(jsonRole);

        labTitle.text = StrInfo.Format("举报[{0}]", role.name);
    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgReportOtherRole");
    }
}
