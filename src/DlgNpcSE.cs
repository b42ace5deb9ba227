/*
 * Shows a large NPC image that slides in and later fades out. Show creates the dialog, stores it
 * in the static cs, and sets the NPC and delay before Start loads the image from the npc_whole
 * asset bundle. Update counts the delay down in unscaled time and then calls PlayDispear. The
 * static Dispear can trigger the same fade early for the instance held in cs.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class DlgNpcSE : MonoBehaviour {

    public UITexture texNpc;
    public TweenPosition tpIn;
    public TweenAlpha ta;

    int myNpc = 0;

    float delaySeconds = 99.0f;

    static DlgNpcSE cs = null;

	void Start () {
        StartCoroutine(ShowWholeIn());
	}

    IEnumerator ShowWholeIn() {
        DaldeDor.NpcBaseInfo infoBase = DaldeDor.NpcBaseInfo.GetInfo(myNpc);
        DaldeDor.NpcResInfo infoRes = DaldeDor.NpcResInfo.GetInfo(infoBase.res_id);

        string abName = "npc_whole/" + infoRes.res_whole;

        if (ResMgr.cs.AssetBundleNeedPrepare(abName))
            yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));

        AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName, true);
        if (ab != null) {
            texNpc.mainTexture = ab.LoadAsset<Texture2D>(infoRes.res_whole);
            texNpc.MakePixelPerfect();
            texNpc.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            tpIn.PlayForward();
        }
    }



    public void PlayDispear() {
        ta.enabled = true;
        ta.PlayForward();
        // The 1.5 s delay leaves time for the alpha tween to play before the object goes.
        Destroy(gameObject, 1.5f);
    }

    void OnDestroy() {
        // This clears cs only when it still points here, so an older instance ending does not drop
        // a newer one.
        if (cs == this)
            cs = null;
    }

    void Update() {
        if (delaySeconds > 0.0f) {
            delaySeconds -= Time.unscaledDeltaTime;
            if (delaySeconds <= 0.0f) {
                PlayDispear();
            }
        }
    }

    static public void Show(int npcId, int delayMs=99999) {
        GameObject go = DlgUtil.ShowDlg("Dlg/DlgNpcSE", false);
        cs = go.GetComponent<DlgNpcSE>();
        cs.myNpc = npcId;
        // The default of 99999 ms gives a delay of about 100 s.
        cs.delaySeconds = delayMs / 1000.0f;
    }

    static public void Dispear() {
        if (cs != null) {
            cs.PlayDispear();
        }
    }
}
