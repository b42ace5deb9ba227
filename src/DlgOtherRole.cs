/*
 * Shows a list of talk options received as JSON and sends the chosen one back to the server.
 * InitDlg keeps the JSON, turns each entry of its "o" array into a TalkOption and calls
 * ShowOptions, which builds one row per option. Tapping a row writes that option's id into the
 * same JSON and sends it, then closes the dialog. Start and OnDestroy push and pop the dialog on
 * KeyInputMgr for as long as it exists.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using DaldeDor;

public class DlgOtherRole : MonoBehaviour
{
  public UIScrollView listView;

  private JsonData json;

  private List<TalkOption> options = new List<TalkOption>();

  private void Start()
  {
    KeyInputMgr.Push(this);
  }

  private void OnDestroy()
  {
    KeyInputMgr.Pop(this);
  }

  private void OnTapOpt(TalkOption opt)
  {
    // The received JSON is reused, so the server gets back every field it sent plus "op".
    json["op"] = opt.opt_id;
    WorldProxy.instance.SendDataToServer("Role2Role", json);
    Destroy(this.gameObject);
  }

  private void ShowOptions()
  {
    Object prefab = Resources.Load("prefab/NpcTalkOpt");
    GameObject go = prefab as GameObject;
    List<GameObject> list = new List<GameObject>();
    // Rows start at a 120-unit minimum width and are all widened to the widest one; e.g. reported
    // widths 90 and 150 give every row 150.
    int maxWidth = 120;
    for (int i = 0; i < this.options.Count; i++)
    {
      GameObject one = Instantiate(go);
      one.transform.parent = this.listView.transform;
      one.transform.localScale = Vector3.one;
      // Each row sits 70 units above the previous one: index 0 at y 0, index 2 at y 140.
      one.transform.localPosition = new Vector3(0, i * 70, 0);
      int w = one.GetComponent<NpcTalkOpt>().SetOpt(this.options[i], this.OnTapOpt);
      if (w > maxWidth)
      {
        maxWidth = w;
      }
      list.Add(one);
    }
    // Widths are applied in a second pass because the maximum is known only after every row has
    // reported its own width.
    foreach (GameObject one in list)
    {
      one.GetComponent<NpcTalkOpt>().SetWidth(maxWidth);
    }
    this.listView.ResetPosition();
  }

  private void InitDlg(JsonData jsonOpt)
  {
    this.json = jsonOpt;
    JsonData jsonArray = this.json["o"];
    for (int i = 0; i < jsonArray.Count; i++)
    {
      TalkOption one = new TalkOption();
      one.FromJsonData(jsonArray[i]);
      this.options.Add(one);
    }
    this.ShowOptions();
  }

  public static void Show()
  {
    DlgUtil.ShowDlg("Dlg/DlgOtherRole", true);
  }
}
