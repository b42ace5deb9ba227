/*
 * Student list. Start requests the list, and the StudentMgr reply is parsed into a new manager
 * that rebuilds the list with one row per entry. A RoleCard event finds the row named FriendItem
 * plus that role id, the name DlgStudentsItem.SetRoleId gives it, and tells that row to refresh.
 */
using UnityEngine;
using DaldeDor;
using LitJson;
public class DlgStudents : MonitorBase {

    public UIButton btnBack;
    public UILabel labCnt;
    public UIScrollView list;
	// Use this for initialization
	void Start () {
        btnBack.onClick.Add(new EventDelegate(() => {
            Destroy(gameObject);
        }));

        MonitorEvent("StudentMgr");
        MonitorEvent("RoleCard");
        WorldProxy.instance.SendDataToServer("StudentMgr", "ts", Timer.TimestampNow());
        labCnt.text = string.Empty;
	}

    void OnStudentMgr(WorldEvent oneEvent)
    {
        RoleObjDataMgr<Friend> studentMgr = new RoleObjDataMgr<Friend>();
        studentMgr.FromJsonData(oneEvent.GetJsonData("data"));

        NGUITools.DestroyChildren(list.transform);
        labCnt.text = studentMgr.table.Count.ToString();
        studentMgr.DoEach((frnd) =>
        {
            DlgStudentsItem item = DlgStudentsItem.Create(list, frnd);
        });
        list.ResetPosition();
    }

    void OnRoleCard(WorldEvent oneEvent)
    {
        int roleId = oneEvent.GetJsonInt("roleid");
        GameObject go = GameObject.Find("FriendItem" + roleId);
        if (go != null)
        {
            // DontRequireReceiver keeps a missing Refresh method from logging an error.
            go.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }
	// Update is called once per frame
	void Update () {
	
	}
}
