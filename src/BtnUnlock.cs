/*
 * Shows a button, visible only while enableRTB is true, that reports the main role's lock and
 * movement state to the server as a "bug" message; Start wires the click, and Update applies
 * visibility each frame.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class BtnUnlock : MonoBehaviour
{
    public static bool enableRTB = false;

    public UIButton btnUnlock;

    void Start()
    {
        transform.localScale = DlgUtil.dlgScale;

        btnUnlock.onClick.Add(new EventDelegate(OnBtnUnlock));
    }

	private void OnBtnUnlock()
	{
		RoleProxy role = DaldeDor.WorldProxy.instance.mainRole;
		// With no main role, a click sends nothing.
		if (role != null)
		{
			string s = "lock=" + role.lockByScript;
			s += "\nmoveBy=" + role.moveCtrlBy;
			s += "\nmoveAct=" + role.move.moveAct;
			s += "\nstate=" + role.stateInMap;
			s += "\ngrid=" + role.pos.grid + ",next=" + role.move.gridNext;

			JsonData data = new JsonData();
			data["type"] = "lock";
			data["role"] = role.ToJsonData();
			data["msg"] = s;
			WorldProxy.instance.SendDataToServer("bug", data);
		}
	}

    void Update()
    {
        btnUnlock.gameObject.SetActive(enableRTB);
    }
}
