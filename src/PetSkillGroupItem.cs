/*
 * Shows a collapsible header row for one group of skills a pet species can learn. Create
 * instantiates the prefab under a parent and stacks it 100 units below the rows already there.
 * SetGroup then fills mySkills from one of six sources chosen by groupId 0 to 5 and shows the
 * count. Opening pushes the siblings below down and spawns one skillinpool row per skill under the
 * header. Closing destroys those rows and tweens the siblings back up. subItems records the
 * spawned rows so closing can remove them and compute the shift.
 */
using UnityEngine;
using DaldeDor;
using System.Collections.Generic;

public class PetSkillGroupItem : MonoBehaviour {

	public UILabel labGroup;
	public UISprite sprArrowR;
	public UISprite sprArrowDown;
	public UIButton btn;

	/// <summary>
	/// The group starts closed, so the right arrow shows first.
	/// </summary>
	private bool bOpen = false;
	private List<int> mySkills;
	private PetInfo petInfo;
	private int myGroupId;
	private List<GameObject> subItems = new List<GameObject>();

	// Use this for initialization
	void Start () {
		btn.onClick.Add (new EventDelegate (OnTap));
		RefreshArrow ();
	}
	
	void OnTap() {
		bOpen = !bOpen;
		RefreshArrow ();
		if (bOpen) {
			// The level text stays empty for every group except 1.
			string perLevel = string.Empty;
			
			for (int i = 0; i < transform.parent.childCount; ++i) {
				// A lower local y means lower on screen, so only siblings below this header move,
				// by 100 per skill; 4 skills shift them by 400. The rows spawned next come after
				// this loop and are not shifted.
				if (transform.localPosition.y > transform.parent.GetChild(i).localPosition.y) {
					transform.parent.GetChild(i).localPosition += new Vector3(0, -mySkills.Count*100);
				}
			}
			
			GameObject preGo = Resources.Load ("dlg/prefab/skillinpool") as GameObject;
			int idx = 0;
			foreach (int v in mySkills) {
				
				GameObject go = GameObject.Instantiate (preGo);
				go.transform.parent = transform.parent;
				go.transform.localScale = Vector3.one;
				// Pre-increment places the first row at -100 and the second at -200 relative to
				// the header.
				go.transform.localPosition = transform.localPosition + new Vector3 (0, -100 * (++idx));
				
				if (myGroupId == 1) {
					// Group 1 looks up the level rule for this pet key and skill, and the row
					// shows "lv." plus that level.
					DaldeDor.SkillLevelLearnRule rule = DaldeDor.RuleTable<int, int, DaldeDor.SkillLevelLearnRule>.GetRule(petInfo.GetKey(), v);
					if (rule != null) {
						perLevel = string.Format ("lv.{0}", rule.val);
					}
				}
				go.GetComponent<SkillInPool> ().SetSkill (v, perLevel);
				subItems.Add(go);
			}
		}
		else {
			foreach(GameObject go in subItems) {
				Destroy(go);
			}

			for (int i = 0; i < transform.parent.childCount; ++i) {
				if (transform.localPosition.y > transform.parent.GetChild(i).localPosition.y) {
					// The shift uses subItems.Count, so the Clear below must stay after this loop.
					TweenPosition.Begin(transform.parent.GetChild(i).gameObject, 0.2f, transform.parent.GetChild(i).localPosition + new Vector3(0, subItems.Count*100));
				}
			}

			subItems.Clear();
		}

	}
	
	void RefreshArrow() {
		sprArrowDown.enabled = bOpen;
		sprArrowR.enabled = !bOpen;
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void SetGroup(DaldeDor.PetInfo info, int groupId)
	{
		petInfo = info;
		myGroupId = groupId;
		if (groupId == 0) {
			labGroup.text = DaldeDor.StrInfo.GetVal("基础可学");
			// Group 0 uses the species' own list object rather than a copy.
			mySkills = info.initSkillPool;
		}
		else if (groupId == 1) {
			labGroup.text = DaldeDor.StrInfo.GetVal("升级可学");
			mySkills = new List<int>();
			foreach(KeyValuePair<int, List<int>> kv in petInfo.levelUpSkill) {
				foreach(int v in kv.Value) {					
					// Level and skill are packed as level*1000+skill, so Sort orders by level
					// first; level 12 skill 45 becomes 12045 and then goes back to 45 through
					// %1000. This holds only for skill ids below 1000.
					mySkills.Add(kv.Key*1000 + v);
				}
			}
			mySkills.Sort();
			for (int i = 0; i < mySkills.Count; ++i) {
				mySkills[i] = mySkills[i]%1000;
			}
		}
		else if (groupId == 2) {
			labGroup.text = DaldeDor.StrInfo.GetVal("进化可学");
			mySkills = petInfo.evoSkill;
		}
		else if (groupId == 3) {
			labGroup.text = DaldeDor.StrInfo.GetVal("机器可学");
			mySkills = new List<int>();
			// Groups 3 to 5 scan every SkillInfo and keep those that their rule accepts for this
			// pet id and idex.
			DaldeDor.InfoMgr<DaldeDor.SkillInfo>.Traversal(skInfo=>{
				if (DaldeDor.SkillBookRule.BeValid(petInfo.id, petInfo.idex, skInfo.id)) {
					mySkills.Add(skInfo.id);
				}
			});
		}
		else if (groupId == 4) {
			labGroup.text = DaldeDor.StrInfo.GetVal("教学可学");
			mySkills = new List<int>();
			DaldeDor.InfoMgr<DaldeDor.SkillInfo>.Traversal(skInfo=>{
				if (DaldeDor.SkillTeachRule.BeValid(petInfo.id, petInfo.idex, skInfo.id)) {
					mySkills.Add(skInfo.id);
				}
			});
		}
		else if (groupId == 5) {
			labGroup.text = DaldeDor.StrInfo.GetVal("遗传可学");
			mySkills = new List<int>();
			DaldeDor.InfoMgr<DaldeDor.SkillInfo>.Traversal(skInfo=>{
				if (DaldeDor.SkillEggRule.BeValid(petInfo.id, petInfo.idex, skInfo.id)) {
					mySkills.Add(skInfo.id);
				}
			});
		}

		// The skill count is appended after four spaces.
		labGroup.text = labGroup.text + "    "+ mySkills.Count.ToString();

		RefreshArrow ();
	}

	public static void Create(Transform tParent, PetInfo info, int groupId)
	{
		GameObject preGo = Resources.Load ("Dlg/Prefab/PetSkillGroupItem") as GameObject;
		GameObject go = GameObject.Instantiate (preGo);
		go.transform.parent = tParent;
		go.transform.localScale = Vector3.one;
		// childCount already includes the new row, so the first row sits at 520 and the second at
		// 420.
		go.transform.localPosition = new Vector3 (0, 620 - tParent.childCount * 100);
		go.GetComponent<PetSkillGroupItem> ().SetGroup (info, groupId);
	}
}
