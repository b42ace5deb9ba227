/*
 * Shows one buff icon on the role and explains the buff when tapped. SetState stores the buff and
 * sets its sprite, and it must run before any tap. The tap handler reads the buff's dt field by
 * id: as a step deadline, an item, title, special-attribute or ride id, or, by default, an end
 * timestamp. It then reports the tap to the server.
 */
using UnityEngine;
using DaldeDor;

public class StateIcon : MonoBehaviour
{

    public UISprite sprIcon;
    RoleBuffData myBuff;
    // Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTapStateIcon));
    }

    void OnTapStateIcon()
    {
        if (myBuff.id == 1)
        {
            // Remaining steps, floored at 0; for example, dt 120 at step 100 gives 20.
            int rt = myBuff.dt - WorldProxy.instance.mainRole.propMgr.GetPropInt("step");
            if (rt < 0) rt = 0;
            DlgTips.Show(myBuff.info.GetName(),
                StrInfo.Format(myBuff.info.GetDesc(), rt));
        }
        else
            if (myBuff.id == 2)
        {
            ItemInfo item = ItemInfo.GetInfo(myBuff.dt);
            DlgTips.Show(item.GetName(), item.GetDesc());
        }
        else
            if (myBuff.id == ConstVal.GetVal("TitleBuffId", 4))
        {
            TitleInfo title = TitleInfo.GetInfo(myBuff.dt);
            DlgTips.Show(title.GetName(), title.buff);
        }
        else if (myBuff.id == ConstVal.GetVal("SpecAttrBuffId", 3))
        {
            SpecAttrInfo bi = SpecAttrInfo.GetInfo(myBuff.dt);
            DlgTips.Show(bi.GetName(), bi.GetDesc(1));
        }
        else if (myBuff.id == ConstVal.GetVal("RideBuffId", 6))
        {
            RideBuffInfo bi = RideBuffInfo.GetInfo(myBuff.dt);
            DlgTips.Show(ItemInfo.GetInfo(myBuff.dt).GetName(), bi.buff);
        }
        else if (myBuff.id == ConstVal.GetVal("ClothBuffId", 7))
        {
        }
        else if (myBuff.id == ConstVal.GetVal("GuildBuffId", 8))
        {
        }
        else if (myBuff.id == 9)
        {
            DlgTips.Show(myBuff.info.GetName(),
                myBuff.info.GetDesc());
        }
        else
        {
            // Seconds left until the end timestamp, floored at 0, then formatted as a duration.
            int rt = myBuff.dt - Timer.TimestampNow();
            if (rt < 0) rt = 0;
            DlgTips.Show(myBuff.info.GetName(),
                myBuff.info.GetDesc() +
                "\n[00ff00]剩余:" + Timer.Seconds2String(rt, 1));
        }

        // Every branch reaches this line, including the cloth and guild buffs, which show no tip.
        WorldProxy.instance.SendDataToServer("TapRoleBuff", "buff", myBuff.id);
    }
    // Update is called once per frame
    void Update()
    {

    }




    public void SetState(RoleBuffData state)
    {
        myBuff = state;



        sprIcon.spriteName = myBuff.info.icon;
    }


}
