/*
 * One row of the defeated-NPC list. SetData fills the name, map and wait time and starts the
 * portrait load. A tap either offers a challenge or reports the wait, depending on the mode and
 * the remaining minutes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DaldeDor;

public class DlgChallengeNpcItem : MonoBehaviour {
    public UILabel labName;
    public UILabel labMap;
    public UILabel labTime;
    public UITexture texNpc;
    
    private Npc_History myHis;
    private int myMode=0;

	// Use this for initialization
	void Start () {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

    void OnTap() 
    {
        if (myHis.MinutesToNextChallenge() <= 0)
        {
            if (myMode == 1)
            {
                DlgConfirm.Show(StrInfo.Format("要直接挑战【{0}】吗？",myHis.GetNpcName()), OnConfirmChallenge);
            }
            else
            {
                DlgMsg.Show(StrInfo.Format("【{0}】现在可以挑战", myHis.GetNpcName()), 3f);
            }
        }
        else {
            // While still cooling down, only ids 9000001 to 9000999 in challenge mode get the
            // offer to reset the wait and fight now.
            if (myMode == 1 &&myHis.id>=9000001 && myHis.id<=9000999)
            {
                DlgConfirm.Show(StrInfo.Format("挑战还需要等待{0}分钟\n是否重置等待时间直接挑战？", myHis.MinutesToNextChallenge()), OnConfirmChallenge);
            }
            else {
                DlgMsg.Show(StrInfo.Format("挑战还需要等待{0}分钟", myHis.MinutesToNextChallenge()), 3f);
            }
        }
    }

    void OnConfirmChallenge(object p,int resp) {
        // Response 0 is treated as confirmation and sends ChallengeNpc with this NPC's id.
        if (resp == 0)
        {
            WorldProxy.instance.SendDataToServer("ChallengeNpc", "npc", myHis.id);
        }
    }

    public void SetData(Npc_History his, int mode = 0) {
        myMode = mode;
        myHis = his;
        labName.text = myHis.GetNpcName();
        labMap.text = myHis.GetMapName();
        int leftMinute = myHis.MinutesToNextChallenge();
        if (leftMinute > 0)
        {
            labTime.text = DaldeDor.StrInfo.Format("[000000]剩余{0}分钟", leftMinute);
        }
        else {
            labTime.text = StrInfo.GetVal("[007f00]可挑战");
        }

        // The load runs on ResMgr's object, so it does not depend on this row being active.
        ResMgr.cs.StartCoroutine(ResMgr.cs.LoadNpcTexture(myHis.id, texNpc));
    }

    void OnEnable()
    {
        // Retries the portrait when the row is re-enabled without one, but only after SetData has
        // supplied a history.
        if (texNpc.mainTexture == null && myHis != null)
        {
            StartCoroutine(LoadNpcTexture());
        }
    }

    IEnumerator LoadNpcTexture()
    {
        texNpc.mainTexture = null;
        NpcBaseInfo infoBase = NpcBaseInfo.GetInfo(myHis.id);
        NpcResInfo info = NpcResInfo.GetInfo(infoBase.res_id);
        if (!string.IsNullOrEmpty(info.res_half))
        {
            string abName = "npc_half/" + info.res_half;
            if (ResMgr.cs.AssetBundleNeedPrepare(abName))
            {
                // The bundle is prepared first only when ResMgr reports it needs it; the load
                // below then runs right away.
                yield return StartCoroutine(ResMgr.cs.PrepareAssetBundle(abName));
            }
            AssetBundle ab = ResMgr.cs.LoadAssetBundle(abName);
            if (ab != null)
            {
                texNpc.mainTexture = ab.LoadAsset<Texture2D>(info.res_half);
                texNpc.MakePixelPerfect();
                // MakePixelPerfect sets native size, and the 0.3 scale then shrinks it to row
                // size.
                texNpc.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            }
        }

    }

    // Update is called once per frame
    void Update () {
	
	}
}
