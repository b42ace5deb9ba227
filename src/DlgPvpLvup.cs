/*
 * Shows the level-up popup. It displays the old and new PvP level and the chest color for the new
 * level's reward box. Show must supply JSON containing "lv" before Start reads it. Closing the
 * popup sends that same JSON back to the server to open the box.
 */
using UnityEngine;

using LitJson;
using ICSharpCode.SharpZipLib.Zip;

using DaldeDor;

public class DlgPvpLvup : MonoBehaviour
{
    public UILabel labLvOld;
    public UILabel labLvNew;
    public UISprite sprBox;
    public UIButton btnBg;
    JsonData json;
    // Use this for initialization
    void Start()
    {
        int lv = (int)json["lv"];
        labLvNew.text = "Lv." + lv.ToString();
        // The old level is taken as lv - 1. For example, lv 5 shows "Lv.4" → "Lv.5".
        labLvOld.text = "Lv." + (lv - 1).ToString();
        var expInfo = PvpExpInfo.GetInfo(lv);
        sprBox.spriteName = "chest" + PvpBoxInfo.GetInfo(expInfo.boxId).color;
        btnBg.onClick.Add(new EventDelegate(OnBtnClose));
    }
    void OnBtnClose()
    {
        // The box-open request goes out on close. Destroying the popup any other way skips it.
        WorldProxy.instance.SendDataToServer("OpenPvpLvUpBox", json);
        Destroy(gameObject);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public static void Show(JsonData json)
    {
        GameObject o = DlgUtil.ShowDlg("Dlg/DlgPvpLevelUp", true);
        o.GetComponent<DlgPvpLvup>().json = json;
    }
}
