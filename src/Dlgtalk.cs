/*
 * Runs an NPC dialogue. ShowTalk stores the talk data, shows section 0 and loads an optional
 * attached texture from an asset bundle. A tap, or the auto timer in Update, moves to the next
 * section. The last section can list option buttons. Going past the end or picking an option sends
 * "NpcTalkDone" and destroys the dialog. The instance is pushed on KeyInputMgr in Start and popped
 * in OnDestroy.
 */
using SLua;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DaldeDor;

[CustomLuaClass]
public class DlgTalk : MonoBehaviour {
    public UIButton btnContent;
    public UILabel labContent;
    public GameObject goBubble;
    public GameObject options;
    public UIScrollView listBig;
    private UIScrollView listView;
    public GameObject goAttach;

    public GameObject goNpcName;
    public UILabel labNpcName;
    public GameObject goArrow;

    NpcTalkData talk;

    /// <summary>
    /// Reads talk, so ShowTalk must already have run.
    /// </summary>
    void Start() {
        KeyInputMgr.Push(this);

        // The button's own click sound is disabled because OnTapContent plays a sound itself, and
        // only when the tap advances the talk.
        btnContent.playSndOnClick = false;
        btnContent.onClick.Add(new EventDelegate(OnTapContent));

        if(talk.talk_id == 1234567 || talk.talk_id == 1234568) {
            GetComponent<UIPanel>().depth += 400;
            // listView is only assigned when the first section shown already carries options,
            // so the panel is taken from listBig, which listView is always set to.
            listBig.panel.depth += 400;
        }
    }

    void OnDestroy() {
        KeyInputMgr.Pop(this);
    }

    /// <summary>
    /// Taps are ignored for timed talks, which advance only through Update.
    /// </summary>
    void OnTapContent() {
        if(talk.auto_seconds > 0)
            return;

        ResMgr.PlaySndForCond("界面点击");
        ShowNextSection();
    }

    /// <summary>
    /// Moving past the last section ends the talk with no option, even if the last section shows
    /// options.
    /// </summary>
    void ShowNextSection() {
        curSectionTime = 0;

        curSection++;
        if (curSection >= talk.sections.Count) {
            OnTapOpt(null);
        }
        else {
            ShowCurSection();
        }
    }

    private void ShowTalk(NpcTalkData info) {
        talk = info;

        ShowCurSection();

        if(!string.IsNullOrEmpty(talk.attach)) {
            goAttach.SetActive(true);

            UITexture tex = goAttach.GetComponentInChildren<UITexture>();
            StartCoroutine(SetTexture(tex, talk.attach));
        }
        else {
            goAttach.SetActive(false);
        }
    }
    /// <summary>
    /// Prepares the bundle first when ResMgr reports it needs it. The asset name is the part after
    /// the last '/', so "a/b/c" loads "c". A null bundle leaves the texture unchanged.
    /// </summary>
    IEnumerator SetTexture(UITexture tex,string texName) {
        if (ResMgr.cs.AssetBundleNeedPrepare(texName)) {
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(texName));
        }

        AssetBundle ab = ResMgr.cs.LoadAssetBundle(texName, true);
        if(ab != null) {
            tex.mainTexture = ab.LoadAsset<Texture2D>(texName.Substring(texName.LastIndexOf('/') + 1));
            tex.MakePixelPerfect();
        }
    }

    /// <summary>
    /// A null option reports sel_opt 0 with an empty opt_param. npc_id comes from the most recently
    /// shown section.
    /// </summary>
    void OnTapOpt(TalkOption opt) {
        TalkResponse resp = new TalkResponse();
        resp.talk_id = talk.talk_id;
        resp.talk_param = talk.callbackParam;
        if(opt == null) {
            resp.sel_opt = 0;
            resp.opt_param = string.Empty;
        }
        else {
            resp.sel_opt = opt.opt_id;
            resp.opt_param = opt.ex;
        }
        resp.npc_id = npc_id;
        resp.obj_id = talk.npcSerial;

        WorldProxy.instance.SendDataToServer("NpcTalkDone",resp.ToJsonData());

        Object.Destroy(gameObject);
    }

    public static string Parse(string content) {
        return ParseTalkContent(content);
    }

    /// <summary>
    /// Replaces every {RoleName} token with the main role's name; Parse is a plain alias.
    /// </summary>
    public static string ParseTalkContent(string content) {
        string str =  content.Replace("{RoleName}", WorldProxy.instance.mainRole.id.name);
        return str;
    }

    int curSection;
    int npc_id;
    float curSectionTime;
    /// <summary>
    /// Resets the section timer and sets the speaker display. A speaker of 0 or less means the main
    /// role, and npc_id then takes the section's target. An NPC absent from the map gets only its
    /// base-info name and no facing.
    /// </summary>
    void ShowCurSection() {
        curSectionTime = 0;

        TalkSection sec = talk.sections[curSection];
        npc_id = sec.speaker;
        if(sec.speaker <= 0) {
            goNpcName.SetActive(true);
            labNpcName.text = WorldProxy.instance.mainRole.id.name;
            npc_id = sec.target;
        }
        else {
            NpcProxy npc = WorldProxy.instance.curMap.FindNpcById(sec.speaker);
            if(npc == null) {
                NpcBaseInfo ni = DaldeDor.NpcBaseInfo.GetInfo(sec.speaker);
                if(ni != null) {
                    goNpcName.SetActive(ni.hide_name == 0);
                    labNpcName.text = ni.GetName();
                }
                else {
                    goNpcName.SetActive(false);
                }
            }
            else {
                goNpcName.SetActive(npc.infoBase.hide_name == 0);
                labNpcName.text = npc.id.name;

                // A target of 0 turns the NPC and the main role toward each other. Otherwise the
                // two NPCs face each other if the target is on the map.
                if (sec.target == 0) {
                    npc.FaceToMainRole();
                    WorldProxy.instance.mainRole.FaceTo(npc);
                }
                else {
                    NpcProxy npc2 = WorldProxy.instance.curMap.FindNpcById(sec.target);
                    if(npc2 != null) {
                        npc.FaceTo(npc2);
                        npc2.FaceTo(npc);
                    }
                }
            }
        }
        labContent.text = "[000000]"+ParseTalkContent(sec.content);
        // Options appear only on the last section. Rows sit 70 apart, and every row gets the
        // widest width with a floor of 120, so widths 90 and 150 both become 150, and 80 and 100
        // both become 120.
        if(curSection == talk.sections.Count - 1 && talk.options.Count > 0) {
            options.SetActive(true);
            listBig.transform.parent.gameObject.SetActive(true);
            listView = listBig;

            GameObject prefab = Resources.Load("prefab/NpcTalkOpt") as GameObject;
            List<GameObject> items = new List<GameObject>();
            int maxWidth = 120;
            for(int i = 0; i < talk.options.Count;i++) {
                GameObject go = Instantiate(prefab) as GameObject;
                go.transform.parent = listView.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, -i * 70, 0);
                items.Add(go);
                int w = go.GetComponent<NpcTalkOpt>().SetOpt(talk.options[i],OnTapOpt);
                if(w > maxWidth) {
                    maxWidth = w;
                }
            }
            foreach(GameObject go in items) {
                go.GetComponent<NpcTalkOpt>().SetWidth(maxWidth);
            }

            listView.ResetPosition();
        }
        else {
            goArrow.SetActive(true);
            options.SetActive(false);
        }
    }

    /// <summary>
    /// ShowCurSection zeroes the timer. With auto_seconds 3, each section advances once more than 3
    /// seconds have passed since it appeared.
    /// </summary>
    void Update() {
        curSectionTime += Time.deltaTime;
        if(talk.auto_seconds > 0 && curSectionTime > talk.auto_seconds) {
            ShowNextSection();
        }
    }

    public static void Show(NpcTalkData td) {
        GameObject go = DlgUtil.ShowDlg("Dlg/Dlgtalk",false);
        go.GetComponent<DlgTalk>().ShowTalk(td);
    }
}
