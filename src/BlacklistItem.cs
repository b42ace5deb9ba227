/*
 * One row of the blacklist scroll view. It shows a blocked role's name. On removal it asks the
 * main role to drop that role, slides the lower rows up and destroys itself.
 */
using UnityEngine;
using LitJson;

public class BlacklistItem : MonoBehaviour 
{
    public UILabel labName;
    public UIButton btnRemove;
    DaldeDor.BlackList myRole;

    // Use this for initialization
    void Start()
    {
        btnRemove.onClick.Add(new EventDelegate(this.OnBtnRemove));
    }

    void SetItem(DaldeDor.BlackList item)
    {
        myRole = item;
        labName.text = myRole.name;
    }
    void OnBtnRemove()
    {
        DaldeDor.WorldProxy.instance.mainRole.RemoveBlacklist(myRole.id);
        for (int i = 0; i < transform.parent.childCount; ++i)
        {
            Transform next = transform.parent.GetChild(i);
            // Rows below this one (smaller y) move up by 52, the row pitch used in Create, which
            // closes the gap.
            if (next.localPosition.y < this.transform.localPosition.y)
            {
                TweenPosition.Begin(next.gameObject, 0.2f, next.transform.localPosition + new Vector3(0f, 52));
            }
        }
        Destroy(this.gameObject);
    }
    // Update is called once per frame
    void Update()
    {

    }
    public static void Create(UIScrollView list, DaldeDor.BlackList item)
    {
        GameObject go = Object.Instantiate(Resources.Load("Dlg/prefab/blacklistitem")) as GameObject;
        go.transform.parent = list.transform;
        go.transform.localScale = Vector3.one;
        // childCount already includes the new row, so the first row sits at half the panel height
        // minus 24 and each later row 52 lower. With a 400-high panel the rows sit at 176, 124 and
        // 72.
        go.transform.localPosition = new Vector3(0f, list.panel.height / 2 + 28f - list.transform.childCount * 52);

        BlacklistItem cs = go.GetComponent<BlacklistItem>();
        cs.SetItem(item);
    }

    
}
