/*
 * Shows one list row of the parts dialog: a part's name, colour and price. In shop mode it also
 * marks parts the role already owns. Taps are reported, together with the row itself, to the
 * callback given in SetItem.
 */
using DaldeDor;
using UnityEngine;

public class DlgLihuiShopItem : MonoBehaviour
{
    public UILabel labName;
    public UILabel labColor;
    public UILabel labPrice;
    public UILabel labBuy;

    public UIWidget goContainer;
    public GameObject goSel;

    public LihuiInfo myInfo;
    OnTapItem callback;
    int myMode;

    public delegate void OnTapItem(LihuiInfo info, DlgLihuiShopItem item);

    // Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
        // Every row starts unselected; the dialog marks its selected row through SetSelState.
        SetSelState(false);

    }

    void OnTap()
    {
        callback(myInfo, this);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetSelState(bool bSel)
    {
        goSel.SetActive(bSel);
    }

    public void SetItem(LihuiInfo info, OnTapItem ontap, int mode)
    {
        callback = ontap;
        myInfo = info;
        myMode = mode;

        labName.text = info.GetName();
        labColor.text = info.color;
        labPrice.text = info.price.ToString();

        Refresh();
    }

    /// <summary>
    /// In mode 0 an owned part shows the bought label and is greyed at 0.8 alpha; other modes hide
    /// both the bought label and the price. The dialog calls this again after a purchase.
    /// </summary>
    public void Refresh()
    {
        if (myMode == 0)
        {
            if (WorldProxy.instance.mainRole.lihuiMgr.FindById(myInfo.id) != null)
            {
                // already bought
                labBuy.gameObject.SetActive(true);
                goContainer.color = Color.gray;
                goContainer.alpha = 0.8f;
            }
            else
            {
                labBuy.gameObject.SetActive(false);
            }
        }
        else
        {
            labBuy.gameObject.SetActive(false);
            labPrice.gameObject.SetActive(false);
        }
    }
}
