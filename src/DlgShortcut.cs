/*
 * Shows a scrolling list of the main role's shortcut items and acts on the one tapped. Show
 * creates the dialog and calls ShowFor, which builds one row per shortcut and gives each row
 * OnShortcutTap as its callback. A tap either toggles riding or asks the server to use the item,
 * then closes the dialog. For a role that is not the main role the list is left empty.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public class DlgShortcut : MonoBehaviour {

    public UIButton btnBg;
    public UIButton btnClose;
    public UIScrollView listView;

    /// <summary>
    /// Set by ShowFor and read by OnShortcutTap, so taps only act once ShowFor has run.
    /// </summary>
    RoleProxy myRole;

	// Use this for initialization
	void Start () {
        btnBg.onClick.Add(new EventDelegate(OnBtnClose));
        btnClose.onClick.Add(new EventDelegate(OnBtnClose));
	}

    void OnBtnClose()
    {
        Destroy(gameObject);
    }
    /// <summary>
    /// Receives the item id stored in the tapped row. Ride items go to MainRoleCtrl.SetRide; any
    /// other item is sent as UseItemToPet with an empty pet field. The dialog closes after either
    /// path.
    /// </summary>
    void OnShortcutTap(int shortcutId)
    {
        if (myRole.IsMainRole())
        {
            ItemInfo info = ItemInfo.GetInfo(shortcutId);
            if (info.IsRide())
            {
                MainRoleCtrl.SetRide(shortcutId);
            }
            else
            {
                JsonData jd = new JsonData();
                jd["pet"] = string.Empty;
                jd["item"] = shortcutId;
                WorldProxy.instance.SendDataToServer("UseItemToPet", jd);
            }
        }
        else
        {
        }
        Destroy(gameObject);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ShowFor(RoleProxy role)
    {
        myRole = role;
        Object prefab = Resources.Load("Dlg/DlgShortcut_Item");
        if (role.IsMainRole())
        {            
            // With no shortcuts the player gets a tip and the dialog removes itself at once.
            if (role.shortcutItems.Count == 0)
            {
                DlgTips.Show("你尚未设置快捷栏。\n可以在背包中选择物品放入快捷栏");
                Destroy(gameObject);
                return;
            }
            for (int i = 0; i < role.shortcutItems.Count; ++i)
            {
                ItemInfo shortInfo = ItemInfo.GetInfo(role.shortcutItems[i]);
                GameObject go = (GameObject)GameObject.Instantiate(prefab);
                go.transform.parent = listView.transform;
                go.transform.localScale = Vector3.one;
                // Rows stack downward 100 units apart, so row 0 sits at y 0 and row 2 at y -200.
                go.transform.localPosition = new Vector3(0, -i * 100);
                string title = shortInfo.GetName();
                // Ride items get a suffix that depends on whether the role is currently riding
                // that exact item.
                if (shortInfo.IsRide())
                {
                    if (role.move.ride == shortInfo.id)
                    {
                        title += " 关";
                    }
                    else
                    {
                        title += " 开";
                    }
                }
                go.GetComponent<DlgShortcut_Item>().SetShortcut(role.shortcutItems[i], title, OnShortcutTap);

            }     

            listView.ResetPosition();
        }
    }
    public static void Show(RoleProxy role)
    {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgShortcut");
        go.GetComponent<DlgShortcut>().ShowFor(role);
    }
}
