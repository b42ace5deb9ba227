/*
 * Fills a scroll view with one StateIcon per active buff of the main role, rebuilding on enable
 * and in the handlers for the RoleBuffData and BuffMgr world events it subscribes to in Start.
 */
using DaldeDor;
using UnityEngine;

public class RoleBuffMonitor: MonitorBase
{
    public UIScrollView listIcon;

    private void Start()
    {
        MonitorEvent("RoleBuffData");
        MonitorEvent("BuffMgr");
    }

    void OnBuffMgr(WorldEvent oneEvent)
    {
        BuildList();
    }

    void OnRoleBuffData(WorldEvent oneEvent)
    {
        BuildList();
    }

    void OnEnable()
    {
        BuildList();
    }

    void BuildList()
    {
        for (int i = 0; i < listIcon.transform.childCount; i++)
        {
            // Destroy takes effect at frame end, so childCount and the indices stay valid during
            // this loop.
            GameObject.Destroy(listIcon.transform.GetChild(i).gameObject);
        }

        if (WorldProxy.instance == null || WorldProxy.instance.mainRole == null)
        {
            return;
        }

        GameObject go = Resources.Load("Dlg/Prefab/StateIcon") as GameObject;
        int n = 0;
        foreach (RoleBuffData rbd in WorldProxy.instance.mainRole.buffMgr.table.Values)
        {
            // Buffs for which DelTest returns true are skipped and take no grid slot.
            if (rbd.DelTest())
            {
                continue;
            }

            GameObject goOne = Instantiate(go);
            goOne.transform.parent = listIcon.transform;
            goOne.transform.localScale = Vector3.one;
            // Icons fill rows of four from x 90 leftward, 60 apart: n = 5 gives x = 90 - 60 = 30
            // and y = 30 - 60 = -30.
            goOne.transform.localPosition = new Vector3(90-n%4 * 60, 30-(n/4) * 60, 0);
            goOne.GetComponent<StateIcon>().SetState(rbd);
            ++n;
        }
    }

    private void Update()
    {
        
    }
}
