/*
 * One toggleable badge slot. It shows the badge's sprites, shows the icon only if the main role
 * owns the badge, and reports the badge id when the slot is selected.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class BadgeInBox : MonoBehaviour
{
    public UISprite sprIcon;
    public UISprite sprSel;
    public UISprite sprBg;
    public UIToggle tog;
    int myBadge;
    DaldeDor.DelegateIntParam callback;

    void Start()
    {
        tog.onChange.Add(new EventDelegate(OnTap));
    }
    void OnTap()
    {
        // Toggle changes fire on both select and deselect, but only the switch to on invokes the
        // callback.
        if (UIToggle.current.value)
        {
            callback(myBadge);
        }
    }
    void SetBadge(int badge, DaldeDor.DelegateIntParam func)
    {
        myBadge = badge;
        callback = func;
        Refresh();
    }
    public void Refresh()
    {
        BadgeInfo info = BadgeInfo.GetInfo(myBadge);
        sprIcon.spriteName = myBadge.ToString();
        sprSel.spriteName = myBadge.ToString();

        sprBg.spriteName = myBadge.ToString();
        // When the badge manager has no entry for this id, only the icon is hidden and the slot
        // stays visible.
        bool isValid = (WorldProxy.instance.mainRole.badgeMgr.FindById(myBadge) != null);
        sprIcon.gameObject.SetActive(isValid);
    }

    void Update()
    {

    }
    public static BadgeInBox Create(Transform tParent, int badge, DaldeDor.DelegateIntParam callback)
    {
        GameObject go = Object.Instantiate(Resources.Load("dlg/prefab/BadgeInBox")) as GameObject;
        go.transform.parent = tParent; go.transform.localScale = Vector3.one; 

        // This is read after parenting, so it is the zero-based slot index. Slots fill a 4-column
        // grid, 150 apart, with rows 256 apart; index 5 lands at (-75, -128).
        int pos = tParent.childCount - 1;
        go.transform.localPosition = new Vector3(-225 + pos % 4 * 150, 128 - pos / 4 * 256);
        BadgeInBox cs = go.GetComponent<BadgeInBox>();
        cs.SetBadge(badge, callback);
        return cs;
    }
}
