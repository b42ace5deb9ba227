/*
 * Shows the player's own profile: name, serial in code form, title, three currencies and other
 * counts, and portrait, with buttons that open related dialogs. Start wires the buttons and calls
 * Refresh once, which reads everything from WorldProxy.instance.mainRole, so the view does not
 * update by itself later. The badge and medal buttons check the role's data first and show a
 * message instead of opening when nothing is owned.
 */
using System;
using UnityEngine;
using DaldeDor;

public class DlgSelfInfo : MonoBehaviour
{
    public UILabel labName;
    public UILabel labId;
    public UILabel labTitle;
    public UILabel labP;
    public UILabel labD;
    public UILabel labY;
    public UILabel labHandbook;          // 馆内图鉴
    public UILabel labPvpLv;             // 战斗等级
    public UILabel lab990018;           // 遗忘石
    public UIButton btnBack;
    public UIButton btnHuizhang;
    public UIButton btnJiangpai;
    public UIButton btnChenghao;
    public UIButton btnShengwang;
    public UIButton btnShowPet;

    RoleLihuiInDlg lihui;
    /// <summary>
    /// Filled from a JSON round trip of the role's portrait data, so the dialog's portrait works on
    /// its own object.
    /// </summary>
    RoleLihuiData lihuiPreview = new RoleLihuiData();
    void Start()
    {
        btnBack.onClick.Add(new EventDelegate(OnBtnBack));
        btnHuizhang.onClick.Add(new EventDelegate(OnBtnHuizhang));
        btnJiangpai.onClick.Add(new EventDelegate(OnBtnJiangpai));
        btnChenghao.onClick.Add(new EventDelegate(OnBtnChenghao));
        btnShengwang.onClick.Add(new EventDelegate(OnBtnShengwang));
        btnShowPet.onClick.Add(new EventDelegate(OnBtnShowPet));

        Refresh();

    }

    void OnBtnShowPet()
    {
        DlgShowPet.Show();
    }

    void Refresh()
    {
        RoleProxy role = WorldProxy.instance.mainRole;

        labName.text = role.id.name;

        labId.text = Cryption.Int2ActiveCode(role.id.serial);
          
        TitleInfo info = TitleInfo.GetInfo( role.visual.title);

        labTitle.text = string.Empty;
        // Without title info the label stays empty.
        if (info != null)
        {
            labTitle.text = info.GetName();
        }

        String strP = role.itemMgr.P.ToString("N");
        // The "N" format adds group separators and, under a culture with two decimal digits, two
        // decimals; dropping the last three characters removes them, e.g. 12345 becomes
        // "12,345.00" and then "12,345".
        labP.text = strP.Substring(0, strP.Length - 3) ;


        String strY = role.itemMgr.Y.ToString("N");
        labY.text = strY.Substring( 0, strY.Length - 3 );


        String strD = role.itemMgr.D.ToString("N");
        labD.text = strD.Substring(0, strD.Length - 3);

        labHandbook.text = role.petHistoryMgr.CountMeet.ToString();

        labPvpLv.text = role.pvpData.lv.ToString();

        String str990018 = role.itemMgr.GetItemCount(990018).ToString("N");
        // Same trimming as for the currencies above.
        lab990018.text = str990018.Substring(0, str990018.Length - 3);

        lihuiPreview.FromJsonData(role.lihui.ToJsonData());
        // Created on the first Refresh and reused afterwards.
        if (lihui == null)
        {
            lihui = RoleLihuiInDlg.Create(gameObject.transform,
                new Vector3(-0.7f, 0.7f, 1f), new Vector3(180f, 330, 0));
        }
        lihui.SetLihuiData(lihuiPreview, false);
    }

    void OnBtnBack()
    {
        Destroy(gameObject);
        // The sound still plays because Destroy takes effect only at the end of the frame.
        ResMgr.PlaySndForCond("关闭界面");
    }

    void OnBtnShengwang()
    {
        DlgFame.Show();
    }

    void OnBtnHuizhang()
    {
        // With no badges in the role's table, a message is shown instead of the badge dialog.
        if (WorldProxy.instance.mainRole.badgeMgr.table.Count == 0)
        {
            DlgMsg.Show(StrInfo.GetVal("还没有获得徽章"), 5);
            return;
        }

        DlgHuiZhang.Show();
    }

    void OnBtnJiangpai()
    {
        // The medal dialog opens only when the role holds at least one of this item.
        if (WorldProxy.instance.mainRole.itemMgr.GetItemCount(235011) == 0)
        {
            DlgMsg.Show(StrInfo.GetVal("还没有获得奖牌盒，所以现在还没有办法查看！"), 5);
            return;
        }

        DlgMedal.Show();
    }

    void OnBtnChenghao()
    {
        DlgTitle.Show();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgSelfInfo", true);
    }
}
