/*
 * Plays an NPC dialogue during a fight, driven by a FightVisualEffectNode. Show creates the dialog
 * and calls SetNode, which reads the Npc id and the Section string array, loads the half-body
 * image from the npc_half bundle and shows the first section. Each OnTap advances one section.
 * After the last section it removes the text box, plays the exit tween, fades DlgNpcSE and
 * destroys itself 1.2 s later.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class DlgNpcTalkInFight : MonoBehaviour {

    public UILabel labContent;
    public UITexture texNpc;
    public UIButton btn;
    public TweenPosition tp;

    int curSection;
    int maxSection;

    int myNpc;

    JsonData jArr;

    DaldeDor.FightVisualEffectNode myNode;

    void Start() {
        btn.onClick.Add(new EventDelegate(OnTap));

        // Starts fading any DlgNpcSE still on screen as the talk begins.
        DlgNpcSE.Dispear();
    }

    void OnTap() {
        ++curSection;
        if (curSection < maxSection) {
            ShowCurSection();
        } else {
            //隐藏对话框框和文字
            if (labContent != null) {
                Destroy(labContent.transform.parent.gameObject);
                // Set to null so a later tap does not try to destroy the text box again.
                labContent = null;
            }

            tp.enabled = true;
            tp.PlayForward();
            
            

            DlgNpcSE.Dispear();

            Destroy(gameObject, 1.2f);

        }
    }

    /// <summary>
    /// Only nodes with a duration above 99000 report to FightMonitor when the dialog goes. A
    /// duration of exactly 99000 neither auto-advances nor reports.
    /// </summary>
    void OnDestroy() {
        
        //如果是地图内呼出的对话框
        if (this.myNode.duration > 99000) {
            //看看需不需要弹出战斗提示语
            FightMonitor.cs.AllNodesPlayed();
        }
    }
    // Update is called once per frame
    void Update() {

    }

    void SetNode(DaldeDor.FightVisualEffectNode node) {
        myNode = node;
        myNpc = node.GetIntParam("Npc");
        jArr = node.jsonParam["Section"];
        maxSection = jArr.Count;

        StartCoroutine(LoadNpcTexture());

        ShowCurSection();

        // This schedules a single OnTap, so with several sections only the first one advances by
        // itself. For example, a duration of 3000 fires it after 3 s.
        if (myNode.duration < 99000)
            Invoke("OnTap", myNode.duration / 1000.0f);
    }


    IEnumerator LoadNpcTexture() {
        // Cleared first so no earlier image stays visible while the bundle loads.
        texNpc.mainTexture = null;
        DaldeDor.NpcBaseInfo infoBase = DaldeDor.NpcBaseInfo.GetInfo(myNpc);
        DaldeDor.NpcResInfo info = DaldeDor.NpcResInfo.GetInfo(infoBase.res_id);

        string abName = "npc_half/" + info.res_half;

        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));

        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        if (ab != null) {
            texNpc.mainTexture = ab.LoadAsset<Texture2D>(info.res_half);
            texNpc.MakePixelPerfect();
            texNpc.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
    }



    void ShowCurSection() {
        if (curSection < maxSection) {
            labContent.text = DaldeDor.StrInfo.GetFormatVal((string)jArr[curSection]);
        } else
        {
            // Reached when Section is empty. The text box is hidden and OnTap runs after 0.5 s; it
            // then finds curSection past the end and takes the closing branch.
            labContent.gameObject.transform.parent.gameObject.SetActive(false);
            Invoke("OnTap", 0.5f); 
        }
    }

    static public void Show(DaldeDor.FightVisualEffectNode node) {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgNpcTalkInFight", false);
        DlgNpcTalkInFight dlg = go.GetComponent<DlgNpcTalkInFight>();
        dlg.SetNode(node);
    }
}
