/*
 * Draws one box slot on the PvP fight page and routes taps on it. The slot's absolute index is
 * curMode * 4 + mySlotIdx, so mode 1 and position 2 read slot 6 of pvpData.slots. Refresh picks
 * one of four looks from the slot's box and its t_open compared with server time. OnTap uses the
 * same tests to choose between doing nothing, showing the detail popup, or asking the server to
 * open the box.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgPvp_BoxSlot : MonoBehaviour
{
	public UISprite sprBox;
	public UISprite sprCD;
	public UILabel labCD;
	public UISprite sprOpen;
	public UILabel labOpenCost;
	public UIButton btnSlot;
	public UILabel labUnlock;
	public UILabel labUnlockTime;
	public UILabel labBoxLv;
	public UILabel labOpen;
	public GameObject containerLock;
	public GameObject containerUnlocking;
	

	RolePvpData pvpData;
	/// <summary>
	/// Position 0 to 3 within the current mode's row; Create sets it before Start runs.
	/// </summary>
	int mySlotIdx;
	// Use this for initialization
	void Start ()
	{
		btnSlot.onClick.Add(new EventDelegate(OnTap));
		Refresh();

	}

	void OnTap()
	{
		int slot = DlgPvp_PageFight.curMode*4+mySlotIdx;
		// An empty slot (box 0) ignores taps.
		if(pvpData.slots[slot].box == 0)
		{
			
		}
		else
		{
			if(pvpData.slots[slot].t_open == 0)
			{
				DlgPvp_BoxDetail.Show(slot);
			}
			else 
			{
				// Once t_open has passed on the server clock, the box is opened directly with no
				// gem cost; before that, the detail popup is shown.
				if(pvpData.slots[slot].t_open <= Timer.SvrTimestampNow())
				{
					WorldProxy.instance.SendDataToServer("OpenBox","slot",slot);
				}
				else
				{
					DlgPvp_BoxDetail.Show(slot);
				}
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Refresh()
	{
		pvpData = WorldProxy.instance.mainRole.pvpData;
		int slot = DlgPvp_PageFight.curMode * 4 + mySlotIdx;
		if(pvpData.slots[slot].box == 0)
		{
			labOpen.gameObject.SetActive(false);
			sprBox.gameObject.SetActive(false);
			containerLock.SetActive(false);
			containerUnlocking.SetActive(false);
			btnSlot.normalSprite = "battle_chest_base_blank";
			return;
		}
		btnSlot.normalSprite = "battle_chest_base2";
		PvpBoxInfo info = PvpBoxInfo.GetInfo(pvpData.slots[slot].box);
		sprBox.spriteName = "chest" + info.color.ToString();
		sprBox.MakePixelPerfect();
		sprBox.transform.localScale = 0.4f*Vector3.one;
		labBoxLv.text = info.GetName();
		labUnlockTime.text = info.h.ToString() + StrInfo.GetVal("小时");
		if(pvpData.slots[slot].t_open == 0)
		{
			labOpen.gameObject.SetActive(false);
			sprBox.gameObject.SetActive(true);
			containerLock.SetActive(true);
			containerUnlocking.SetActive(false);
			sprBox.transform.localPosition = new Vector3(0f,2f);
			return;
		}
		// Ready state: the open label is shown and the box is raised from y 2 to y 12.
		if(pvpData.slots[slot].t_open <= Timer.SvrTimestampNow())
		{
			labOpen.gameObject.SetActive(true);
			sprBox.gameObject.SetActive(true);
			containerLock.SetActive(false);
			containerUnlocking.SetActive(false);
			sprBox.transform.localPosition = new Vector3(0f,12f);
			return;
		}
		labOpen.gameObject.SetActive(false);
		sprBox.gameObject.SetActive(true);
		containerLock.SetActive(false);
		containerUnlocking.SetActive(true);
		// The countdown and cost are written once per Refresh call, using the time of that call.
		labCD.text = Timer.Seconds2String(pvpData.slots[slot].SecondsToOpen(),2);
		labOpenCost.text = pvpData.slots[slot].OpenCost().ToString();
	}

	public static DlgPvp_BoxSlot Create(Transform tParent, Vector3 pos, int slot)
	{
		GameObject go = Instantiate(Resources.Load("Dlg/prefab/DlgPvp_BoxSlot")) as GameObject;
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = pos;
		DlgPvp_BoxSlot d = go.GetComponent<DlgPvp_BoxSlot>();
		d.mySlotIdx = slot;
		return d;
	}
}
