/*
 * A medal tile in the medal list. Create instantiates it under a parent, lays it out and fills it,
 * and tapping it passes its medal id to the callback.
 */
using UnityEngine;
using DaldeDor;

public class DlgMedal_Item : MonoBehaviour
{
    public UISprite sprIcon;
    public UILabel labName;
    public UISprite sprBg;
    DelegateIntParam callback;
    int myMedal;
	
	void Start ()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

    void OnTap()
    {
        callback(myMedal);
    }

    public void SetMedal(int medalId)
    {
        myMedal = medalId;
        MedalInfo minfo = InfoMgr<MedalInfo>.GetInfo(medalId);
        sprIcon.spriteName = minfo.icon;
        labName.text = minfo.GetName();
        if (WorldProxy.instance.mainRole.medalMgr.FindById(medalId) == null)
        {
            // Medals the player does not own are drawn in grey.
            sprBg.color = Color.gray;
            sprIcon.color = Color.gray;
        }
        else
        {
            sprBg.color = Color.white;
            sprIcon.color = Color.white;
        }
    }
	
	void Update ()
    {
	}

    public static DlgMedal_Item Create(Transform tParent, int medal, DelegateIntParam callback)
    {
        GameObject go = Instantiate(Resources.Load("Dlg/prefab/DlgMedal_item")) as GameObject;
        go.transform.parent = tParent;
        go.transform.localScale = Vector3.one;
        // The child count already includes the new tile, so the first tile sits at y 360 and each
        // next one 90 lower.
        go.transform.localPosition = new Vector3(0f, 450 - tParent.childCount * 90);
        DlgMedal_Item item = go.GetComponent<DlgMedal_Item>();
        item.SetMedal(medal);
        item.callback = callback;
        return item;
    }
}
