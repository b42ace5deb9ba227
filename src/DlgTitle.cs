/*
 * Title browser. Each tab maps to one TitleInfo.types entry, and selecting it lists titles of that
 * type with id above 100000. Tapping a title shows its details. The activate button toggles the
 * role's worn title and syncs it to the server.
 */
using UnityEngine;
using DaldeDor;

public class DlgTitle : MonoBehaviour {
    public UILabel labCurTitle;
    public UILabel labUnlock;
    public UILabel labEffect;

    public UIButton btnActive;
    public UILabel labActive;
    public UIButton btnBack;
    public UIScrollView list;

    public UIToggle[] tabs;

    TitleInfo curTitle;
    // Use this for initialization
    void Start() {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnActive.onClick.Add(new EventDelegate(OnBtnActive));
        for (int i = 0; i < tabs.Length; i++) {
            // Tab names hold their index as text so OnTabChanged can parse the type back.
            tabs[i].name = i.ToString();
            tabs[i].GetComponentInChildren<UILabel>().text = TitleInfo.types[i];
            tabs[i].onChange.Add(new EventDelegate(OnTabChanged));
        }
        // Turning the first tab on goes through OnTabChanged and loads the first list.
        tabs[0].value = true;
    }

    void OnTabChanged() {
        if (UIToggle.current.value) {
            int idx = System.Convert.ToInt32(UIToggle.current.name);
            NGUITools.DestroyChildren(list.transform);
            RefreshList(TitleInfo.types[idx]);
        }
    }

    void OnBtnBack() {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Toggles the worn title: the same id clears it to 0, otherwise curTitle's id is set. It then
    /// sends the new value and refreshes the self-info dialog.
    /// </summary>
    void OnBtnActive() {
        if (WorldProxy.instance.mainRole.visual.title == curTitle.id) {
            WorldProxy.instance.mainRole.visual.title = 0;
        }
        else {
            WorldProxy.instance.mainRole.visual.title = curTitle.id;
        }
        WorldProxy.instance.SendDataToServer("SetTitle", "tid", WorldProxy.instance.mainRole.visual.title);
        RefreshCurTitle();
        DlgUtil.RefreshDlg("Dlg/DlgSelfInfo");
    }

    void OnTapTitle(TitleInfo info) {
        curTitle = info;
        RefreshCurTitle();
    }

    void RefreshCurTitle() {
        labCurTitle.text = curTitle.GetName();
        labUnlock.text = curTitle.GetDesc();
        labEffect.text = curTitle.buff;
        Title t = WorldProxy.instance.mainRole.titleMgr.FindById(curTitle.id);
        // The button appears only for a title the role owns or is wearing now.
        btnActive.gameObject.SetActive(t != null || WorldProxy.instance.mainRole.visual.title == curTitle.id);
        if (WorldProxy.instance.mainRole.visual.title == curTitle.id) {
            labActive.text = StrInfo.GetVal("取消激活");
        }
        else {
            labActive.text = StrInfo.GetVal("激活");
        }
    }

    /// <summary>
    /// Creates items for matching titles. curTitle is assigned only while it is null, so after the
    /// first list a tab switch keeps the previous selection.
    /// </summary>
    void RefreshList(string tp) {
        NGUITools.DestroyChildren(list.transform);
        if(list.transform.childCount == 0) {
            InfoMgr<TitleInfo>.Traversal(delegate(TitleInfo info) {
            if (info.tp == tp && info.id > 100000) {
                TitleItem item = TitleItem.Create(list.transform, info,OnTapTitle);
                if (curTitle == null) {
                    curTitle = info;
                    RefreshCurTitle();
                }
            }
            });
        }
    }
    // Update is called once per frame
    void Update() {
    }

    public static void Show() {
        DlgUtil.ShowDlg("Dlg/DlgTitle");
    }
}
