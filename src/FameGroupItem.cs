/*
 * A collapsible group header in a vertically stacked fame list whose rows are 100 units apart.
 * Opening pushes every sibling below the header down and inserts one FameItem row per fame in the
 * group. Closing destroys those rows and slides the same siblings back up. Rows are told apart
 * from the header only by localPosition.y, so all of them must share one parent.
 */
using UnityEngine;
using DaldeDor;
using System.Collections.Generic;

public class FameGroupItem : MonoBehaviour {
    public UILabel labGroup;
    public UISprite sprArrowR;
    public UISprite sprArrowDown;
    public UIButton btn;
    bool bOpen = false;
    FameInfo myInfo;
    List<GameObject> subItems = new List<GameObject>();

    void Start() {
        btn.onClick.Add(new EventDelegate(OnTap));
        RefreshArrow();
    }

    void OnTap() {
        bOpen = !bOpen;
        RefreshArrow();
        if (bOpen) {
            // Siblings are pushed before the clones exist, so only existing rows move. Example:
            // header at 520 with 3 fames moves lower rows down 300.
            List<FameInfo> all = myInfo.GetAllInSameGroup();
            for (int i = 0; i < transform.parent.childCount; i++) {
                if (transform.localPosition.y > transform.parent.GetChild(i).localPosition.y) {
                    transform.parent.GetChild(i).localPosition += new Vector3(0, -all.Count * 100);
                }
            }
            GameObject prefab = Resources.Load("dlg/prefab/fameitem") as GameObject;
            int cur = 0;
            foreach (FameInfo f in all) {
                GameObject goClone = GameObject.Instantiate(prefab);
                goClone.transform.parent = transform.parent;
                goClone.transform.localScale = Vector3.one;
                // Pre-increment puts the first row 100 below the header: 420, 320, 220 in the
                // example.
                goClone.transform.localPosition = this.transform.localPosition + new Vector3(0, -100 * ++cur);
                goClone.GetComponent<FameItem>().SetFame(f);
                subItems.Add(goClone);
            }
        } else {
            foreach (GameObject go in subItems) {
                GameObject.Destroy(go);
            }
            for (int i = 0; i < transform.parent.childCount; i++) {
                if (transform.localPosition.y > transform.parent.GetChild(i).localPosition.y) {
                    // Uses subItems.Count before Clear runs, sliding rows back over 0.2 seconds
                    // instead of jumping.
                    TweenPosition.Begin(transform.parent.GetChild(i).gameObject, 0.2f, transform.parent.GetChild(i).localPosition + new Vector3(0, subItems.Count * 100));
                }
            }
            subItems.Clear();
        }
    }

    void RefreshArrow() {
        sprArrowDown.enabled = bOpen;
        sprArrowR.enabled = !bOpen;
    }

    void Update() {
    }

    public void SetGroup(FameInfo g) {
        this.myInfo = g;
        labGroup.text = g.g[StrInfo.language];
        RefreshArrow();
    }

    public static void Create(Transform tParent, FameInfo g) {
        GameObject prefab = Resources.Load("Dlg/Prefab/FameGroupItem") as GameObject;
        GameObject goClone = GameObject.Instantiate(prefab);
        goClone.transform.parent = tParent;
        goClone.transform.localScale = Vector3.one;
        // Counted after parenting, so the first group lands at 620-100 = 520 and the next at 420.
        goClone.transform.localPosition = new Vector3(0, 620 - tParent.childCount * 100);
        goClone.GetComponent<FameGroupItem>().SetGroup(g);
    }
}
