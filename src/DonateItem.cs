/*
 * One entry in a donation list. SetItem stores the owning DlgDonate and an IapInfo and shows its
 * name, and a tap passes that IapInfo back through dlgParent.OnTapItem.
 */
using UnityEngine;
using DaldeDor;

public class DonateItem : MonoBehaviour {
    public UILabel lab;
    public UIButton btn;
    IapInfo myInfo;
    DlgDonate dlgParent;

    // Use this for initialization
    void Start() {
        btn.onClick.Add(new EventDelegate(OnBtnTap));
    }

    void OnBtnTap() {
        dlgParent.OnTapItem(myInfo);
    }

    // Update is called once per frame
    void Update() {
    }

    public void SetItem(DlgDonate cs, IapInfo info) {
        dlgParent = cs;
        myInfo = info;
        lab.text = myInfo.GetName();
    }
}
