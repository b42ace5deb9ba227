/*
 * Shows the pets of one handbook region in a grid 12 wide. Show sets myRegion through SetRegion,
 * and the coroutine started in Start lays out one icon per frame from myRegion.handbook, focusing
 * the first one. OnTapIcon, which the icons also call, moves the focus marker and fills the name,
 * ball and pet art from the player's pet history. The location button acts on whichever pet is
 * focused.
 */
using System.Collections;
using System.Collections.Generic;
using DaldeDor;
using UnityEngine;

public class DlgHandbookArea : MonoBehaviour
{
	public UILabel labTitle;
	public UISprite sprPet;
	public UIWidget container;
	public UIButton btnBack;

	public UISprite sprBall;
	public UILabel labIDName;
	public GameObject goFocus;
	
	public UIButton btnLocation;
	
	int focusPetId;
	
	void Start()
	{
		btnBack.onClick.Add(new EventDelegate(OnBtnBack));
		sprPet.gameObject.SetActive(false);

		btnLocation.onClick.Add(new EventDelegate(OnBtnLoc));
		StartCoroutine(LoadPetInRegion());
	}

	void OnBtnLoc()
	{
		PetInfo pi = PetInfo.GetInfo(focusPetId,0);
		// A pet with no location entries shows a message instead of opening the map.
		if(pi.locationList == null || pi.locationList.Count==0)
		{
			DlgMsg.Show("此精灵无野生分布", 3.0f);
			return;
		}
		
		DlgWorld.ShowPetLocation(pi);
	}

	void OnBtnBack()
	{
		GameObject.Destroy(this.gameObject);
		ResMgr.PlaySndForCond("关闭界面");
	}
	
	IEnumerator LoadPetInRegion()
	{
		GameObject prefab = Resources.Load("Dlg/prefab/PetIconForHandbookArea") as GameObject;
		// Waits one frame before reading myRegion.
		yield return null;
		
		var cntPerLine = 12;
		var maxLine = 13;
		var row = 0;
		var col = 0;
		foreach(PetInfo pi in myRegion.handbook)
		{
			GameObject goIcon = GameObject.Instantiate(prefab) as GameObject;
			goIcon.transform.parent = container.transform;
			goIcon.transform.localScale = Vector3.one;
			// Centers the grid: x = 56*(col-5.5) and y = (6-row)*56, so col 0, row 0 sits at
			// (-308, 336).
			goIcon.transform.localPosition = new Vector3(56f*(col-(cntPerLine-1)/2.0f), ((maxLine-1)/2.0f-row)*56f);
			goIcon.GetComponent<PetIconForHandbookArea>().SetPetId(pi.id,this);
			
			col++;
			if(col>=cntPerLine)
			{
				col = 0;
				row++;
			}
			
			// focusPetId stays 0 only until the first OnTapIcon, so only the first icon gets
			// focused automatically.
			if(focusPetId == 0)
			{
				OnTapIcon(goIcon, pi.id);
			}
			// Builds one icon per frame instead of building them all at once.
			yield return null;
		}
	}
	
	public void OnTapIcon(GameObject goIcon,int pet_id)
	{
		PetInfo pi = PetInfo.GetInfo(pet_id, 0);
		focusPetId = pet_id;
		goFocus.transform.localPosition = goIcon.transform.localPosition + new Vector3(0,20f,0);
		// D3 pads the id, so 7 becomes "007".
		labIDName.text = pi.id.ToString("D3") + "  " + pi.GetName();

		Pet_History ph = WorldProxy.instance.mainRole.petHistoryMgr.FindById(pi.id);
		// With no history, the name shows as ???, the ball is gray, and no art is shown.
		if (ph == null)
		{
			labIDName.text = pi.id.ToString("D3") + "  ???";
			sprBall.spriteName = "handbook_ball_gray";
			sprPet.spriteName = string.Empty;
			sprPet.gameObject.SetActive(false);
		}
		else
		{
			// A history entry with an empty listData still gets the gray ball, but the pet art is
			// shown.
			if(ph.listData.Count==0)
				sprBall.spriteName = "handbook_ball_gray";
			else
				sprBall.spriteName = "handbook_ball";
			sprPet.gameObject.SetActive(true);
			sprPet.GetComponent<PetAniOnUI>().SetPet(pi);
		}
	}
	
	void Update()
	{
	}
	
	RegionInfo myRegion;
	
	void SetRegion(int areaId)
	{
		myRegion = InfoMgr<RegionInfo>.GetInfo(areaId);
		labTitle.text = myRegion.GetName();
	}
	
	public static void Show(int areaId)
	{
		var go = DlgUtil.ShowDlg("Dlg/DlgHandbookArea", true);
		go.GetComponent<DlgHandbookArea>().SetRegion(areaId);
	}
}
