/*
 * Acts as the root of the dialog layer. Its single instance, kept in the static cs, scales itself
 * so a 720×1280 design fits the screen, and it becomes the parent of every dialog created through
 * ShowDlg. Awake sets the shared scale factors, and Start derives screen-edge anchor points in
 * dialog space, so those statics are valid only after this object has started. The static helpers
 * find, hide, count and reorder dialogs through their child objects and NGUI panel depths, and
 * every one of them depends on cs being set.
 */
using UnityEngine;
using System;

public class DlgUtil : MonoBehaviour
{
    public static Vector3 dlgScale = Vector3.one;
    /// <summary>
    /// bgScale is relative to the dialog scale and is meant for backgrounds that must cover the
    /// whole screen.
    /// </summary>
    public static Vector3 bgScale = Vector3.one;
    public static float screenScale = 1;
    private static DlgUtil cs;
    public UILabel labDebug;

    public static Vector3 screenTop;
    public static Vector3 screenLeft;
    public static Vector3 screenBottom;
    public static Vector3 screenLeftTop;
    public static Vector3 screenRight;
    public static Vector3 screenRightTop;
    public static Vector3 screenRightBottom;
    public static Vector3 screenLeftBottom;

    void OnDestroy()
    {
    }

	void Awake () {
        if (labDebug != null)
        {
            labDebug.text = string.Empty;
        }
        cs = this;
        // Takes the smaller ratio so the whole 720×1280 layout fits. A 1080×1920 screen gives 1.5,
        // and a 1080×1800 screen gives min(1.5, 1.406) ≈ 1.406.
        screenScale = Mathf.Min(Screen.width / 720f, Screen.height / 1280f);
        dlgScale = new Vector3(screenScale, screenScale, screenScale);
        // The background uses the larger ratio against an 800-wide reference so it fills the
        // screen. It is then divided by screenScale, because it sits under the already scaled
        // root; for 1080×1800 this gives max(1.35, 1.406) / 1.406 = 1.
        float scBg = Mathf.Max(Screen.width / 800f, Screen.height / 1280f);
        scBg = scBg / screenScale;
        bgScale = new Vector3(scBg, scBg, scBg);

        this.transform.localScale = dlgScale;
        if (Application.isEditor)
        {
            Debug.Log("dlgScale=" + dlgScale);
        }
    }

    void Start()
    {
        // Half the screen size divided by screenScale gives the edges in the root's local units. A
        // 1080×1920 screen at scale 1.5 gives a top of (0, 640) and a right of (360, 0).
        float screenHalfH = Screen.height / 2f / screenScale;
        float screenNegHalfH = -screenHalfH;
        float screenHalfW = Screen.width / 2f / screenScale;
        float screenNegHalfW = -screenHalfW;

        screenTop = new Vector3(0f, screenHalfH, 0);
        screenBottom = new Vector3(0f, screenNegHalfH, 0);
        screenLeft = new Vector3(screenNegHalfW, 0, 0);
        screenRight = new Vector3(screenHalfW, 0, 0);
        screenRightBottom = new Vector3(screenHalfW, screenNegHalfH, 0);
        screenRightTop = new Vector3(screenHalfW, screenHalfH, 0);
        screenLeftTop = new Vector3(screenNegHalfW, screenHalfH, 0);
        screenLeftBottom = new Vector3(screenNegHalfW, screenNegHalfH, 0);
    }

    // Update is called once per frame
    void Update()
    {
    }

    GameObject ShowDlgPrefab(string strRes, bool bPlayOpenDlgSnd)
    {
        GameObject resObj = Resources.Load(strRes) as GameObject;
        if (resObj == null)
        {
            Debug.LogError("resources.load [" + strRes + "] failed");
        }
        GameObject go = GameObject.Instantiate(resObj) as GameObject;

        // Parenting under the root makes each dialog inherit dlgScale. Local scale and position
        // are reset so the dialog opens centered at design size.
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        // ugly! NGUI bug, dlg resource can not be named, or scroll view can not be opened from outside.
        go.name = strRes;

        if (bPlayOpenDlgSnd)
        {
            ResMgr.PlaySndForCond("打开界面");
        }

        return go;
    }

    public static void RefreshDlg(string strRes)
    {
        // Dialogs are found by the resource path they were named with in ShowDlgPrefab.
        // GameObject.Find returns only active objects, and a dialog without a Refresh handler is
        // left alone.
        GameObject dlg = GameObject.Find(strRes);
        if (dlg != null)
        {
            dlg.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }

    void DestroyAllChildren()
    {
        // Destroy takes effect at the end of the frame, so childCount does not change during this
        // loop.
        for (int i = cs.transform.childCount - 1; i >= 0; --i)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public static GameObject ShowDlg(string strRes, bool playOpenDlgSnd = true)
    {
        return cs.ShowDlgPrefab(strRes, playOpenDlgSnd);
    }

    public static void HideDlg(string dlgName)
    {
        GameObject dlg = GameObject.Find(dlgName);
        if (dlg != null)
        {
            Destroy(dlg);
        }
    }

    public static void HideAllDlg()
    {
        cs.DestroyAllChildren();
    }

    public static void HideAllDlgExcept(string dlgName)
    {
        for (int i = cs.transform.childCount - 1; i >= 0; --i)
        {
            GameObject go = cs.transform.GetChild(i).gameObject;
            // Matching is by substring, so every dialog whose path contains dlgName anywhere is
            // kept.
            if (!go.name.Contains(dlgName))
            {
                Destroy(go);
            }
        }
    }

    public static void SetWidthToScreenWidth(UIWidget spr)
    {
        // Divides by dlgScale so a widget under the scaled root spans the full screen; 1080 px at
        // scale 1.5 gives a width of 720.
        spr.width = Convert.ToInt32(Screen.width / dlgScale.x);
    }

    public static int DlgCount()
    {
        return cs.transform.childCount;
    }

    public static void OnDlgChatShow(bool bShow)
    {
        for (int i = 0; i < cs.transform.childCount; ++i)
        {
            Transform tr = cs.transform.GetChild(i);
            UIPanel panel = tr.GetComponent<UIPanel>();
            // Only top-level dialog panels with a depth below 230, except depth 31, are hidden
            // while chat is shown and shown again when it closes.
            if (panel != null && panel.depth < 230 && panel.depth != 31)
            {
                panel.gameObject.SetActive(!bShow);
            }
        }
    }

    public static void DeltaPanelDepth(GameObject go, int delta)
    {
        UIPanel[] panders = go.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel pander in panders)
        {
            pander.depth += delta;
        }
    }

    public static int GetGameObjectDepth(GameObject go)
    {
        Transform tr = go.transform;
        UIPanel pander = tr.GetComponent<UIPanel>();
        // Walks up the parent chain until it finds a UIPanel, so a panel has to exist on go or one
        // of its ancestors.
        while (pander == null)
        {
            tr = tr.parent;
            pander = tr.GetComponent<UIPanel>();
        }
        return pander.depth;
    }

    public static void SetDlgDepthOnGameObject(GameObject dlg, GameObject go, int delta = 10)
    {
        int goDepth = GetGameObjectDepth(go);
        int dlgDepth = GetGameObjectDepth(dlg);
        // Shifts every panel in dlg by the same amount so that dlg's root panel ends up delta
        // above go's panel. For example, with dlg at 20, go at 50 and delta 10, each panel gains
        // 40, which puts dlg's root at 60.
        delta += goDepth - dlgDepth;
        UIPanel[] panders = dlg.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel pander in panders)
        {
            pander.depth += delta;
        }
    }

    /// <summary>
    /// Shows errors and exceptions with their stack trace, and plain logs and warnings as the
    /// message only, in labDebug. It also appends each one to a log file named by month, day and
    /// hour. Any other log type is ignored.
    /// </summary>
    void HandleLog(string message, string stackTrace, LogType type)
    {
        if (this.labDebug == null)
        {
            return;
        }
        if (type == LogType.Exception || type == LogType.Error)
        {
            this.labDebug.text = type.ToString() + ":" + message + "\n stack: " + stackTrace;
            System.IO.File.AppendAllText(Application.persistentDataPath + "/" + DateTime.Now.ToString("MMddHH") + ".log", "\r\n"
                + this.labDebug.text);
        }
        else if (type == LogType.Log || type == LogType.Warning)
        {
            this.labDebug.text = message;
            System.IO.File.AppendAllText(Application.persistentDataPath + "/" + DateTime.Now.ToString("MMddHH") + ".log", "\r\n"
                + this.labDebug.text);
        }
    }
}
