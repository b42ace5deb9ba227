/*
 * Shows the details of one custom activity and lets the player act on it. Show creates the dialog
 * and hands it an activity info and optional personal data through SetData; InitDlg can instead
 * build both from JSON. Start then wires the buttons, fills the labels and subscribes to
 * "CustomActivityData" events. The award, toplist and join buttons each send the activity's own
 * JSON to the server under a different command, and join also sends the typed code. When an event
 * arrives for this activity's guid, the dialog closes.
 */
using LitJson;
using DaldeDor;
using UnityEngine;

public class DlgCustomActivityDetail : MonitorBase
{
    public UILabel labOwner;
    public UIButton btnOwner;
    public UILabel labStart, labEnd;
    public UILabel labMode;
    public UIButton btnMode;
    public UILabel labRule;
    public UIButton btnRule;
    public UILabel labPet;
    public UILabel labTotal;
    public UIButton btnJoin;
    public UIButton btnCancel;
    public UIButton btnToplist;
    public UIInput inputCode;
    public UIButton btnGetAward;
    CustomActivityInfo info;
    /// <summary>
    /// Null when the JSON given to InitDlg has no "data" key; RefreshLabels reads null as "this
    /// player has not joined".
    /// </summary>
    CustomActivityData myData;
    // Start is called before the first frame update
    void Start()
    {
        btnCancel.onClick.Add(new EventDelegate(()=>{
            Destroy(gameObject);
        }));
        
        btnOwner.onClick.Add(new EventDelegate(OnTapOwner));
        btnMode.onClick.Add(new EventDelegate(OnTapAwardMode));
        btnRule.onClick.Add(new EventDelegate(OnTapRule));
        btnJoin.onClick.Add(new EventDelegate(OnJoin));
        btnToplist.onClick.Add(new EventDelegate(OnBtnToplist));
        btnGetAward.onClick.Add(new EventDelegate(OnBtnGetAward));

        // RefreshLabels reads info directly, so info must already be set by Show or InitDlg before
        // Start runs.
        RefreshLabels();
        MonitorEvent("CustomActivityData");
    }

    /// <summary>
    /// Events that carry a different guid are ignored, so only an update to the activity on screen
    /// closes the dialog.
    /// </summary>
    void OnCustomActivityData(WorldEvent oneEvent){
        if(oneEvent.GetJsonStr("guid")==info.guid)
            Destroy(gameObject);
    }

    void OnBtnGetAward(){
        WorldProxy.instance.SendDataToServer("CustomActivityGetAward", info.ToJsonData());
    }

    void OnBtnToplist(){
        WorldProxy.instance.SendDataToServer("CustomActivityToplist", info.ToJsonData());
    }
    void OnTapOwner(){
        DlgRoleCard.Show(info.uid);
    }
    void OnTapAwardMode(){
        // The tip key is built by appending the number, so awardType 2 looks up
        // "CustomActivityAwardModeTips2"; OnTapRule builds its key the same way from ruleType.
        DlgMsg.Show(StrInfo.GetVal("CustomActivityAwardModeTips" + info.awardType.ToString()), 20f, null);
    }
    void OnTapRule(){
        DlgMsg.Show(StrInfo.GetVal("CustomActivityRuleTips" + info.ruleType.ToString()), 20f, null);
    }
    void OnJoin(){
        JsonData jProp = new JsonData();
        jProp["info"] = info.ToJsonData();
        // The code is sent as typed, even when empty, and the server receives it next to the full
        // activity info.
        jProp["code"] = inputCode.value;
        WorldProxy.instance.SendDataToServer("CustomActivityJoin", jProp);
    }
    private void RefreshLabels(){
        labOwner.text = info.name;
        labStart.text = info.GetStartTime();
        labEnd.text = info.GetEndTime();
        // awardType and ruleType are used directly as indexes into the static name arrays on
        // DlgCustomActivityCreate, so they must be inside those arrays' bounds.
        labMode.text = DlgCustomActivityCreate.awardType[info.awardType];
        labRule.text = DlgCustomActivityCreate.ruleTypeName[info.ruleType];
        labPet.text = PetInfo.GetPetName(info.petID);
        labTotal.text  = info.awardTotal.ToString();
        // Only when publicType is 1 is the code row shown, which is the input's grandparent
        // object. In both inner branches, the visibility set on the next line is overwritten.
        if(info.publicType==1){
            inputCode.transform.parent.parent.gameObject.SetActive(info.publicType==1 && myData==null && info.uid!=WorldProxy.instance.mainRoleSerial);
            // The owner sees the row filled with the activity code, and the collider is disabled
            // so the code can't be edited. Other players get an empty field, shown only while
            // myData is null.
            if(info.uid==WorldProxy.instance.mainRoleSerial){
                inputCode.transform.parent.parent.gameObject.SetActive(true);
                inputCode.value = info.code.ToString();
                inputCode.GetComponent<BoxCollider2D>().enabled=false;
            }else{
                inputCode.value = string.Empty;
                inputCode.transform.parent.parent.gameObject.SetActive(myData==null);
            }
        }else{
            inputCode.value = string.Empty;
            inputCode.transform.parent.parent.gameObject.SetActive(false);
        }
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void InitDlg(JsonData json)
    {
        info = new CustomActivityInfo();
        info.FromJsonData(json["info"]);
        // "info" is required, but "data" is optional. Without it, myData stays at its previous
        // value.
        if(json.Keys.Contains("data")){
            myData = new CustomActivityData();
            myData.FromJsonData(json["data"]);
        }
    }

    void SetData(CustomActivityInfo infoIn, CustomActivityData dataIn){
        this.info = infoIn;
        this.myData = dataIn;
    }
    /// <summary>
    /// Start runs later than this call, so the values set here are in place before RefreshLabels
    /// reads them.
    /// </summary>
    public static void Show(CustomActivityInfo info, CustomActivityData data){
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgCustomActivityInfo");
        DlgCustomActivityDetail dlg = go.GetComponent<DlgCustomActivityDetail>();
        dlg.SetData(info, data);
    }
}
