/*
 * Shows a pet's six stats at the level before newLevel, with the gain up to newLevel, then slides
 * itself away. Show spawns the panel under tParent or FightMonitor, and ShowLevelUp fills the
 * labels and schedules Dismiss after two seconds.
 */
using UnityEngine;
using DaldeDor;

public class DlgFighterLevelUp : MonoBehaviour 
{
	//在此创建公共变量
	public UILabel[] labCur;
	public UILabel[] labDelta;

	//在此进行初始化
	private void Start () 
	{
		
	}

	private void ShowLevelUp(PetData pet, int newLevel)
	{
		// Rows 0 to 5 are max HP, attack, defence, special attack, special defence and speed, so
		// both arrays need six labels. For example, max HP 100 at level 9 and 106 at level 10
		// shows "100" and "+6".
		labCur[0].text = pet.GetHpMax(newLevel - 1).ToString();
		labDelta[0].text = "+" + (pet.GetHpMax(newLevel) - pet.GetHpMax(newLevel - 1)).ToString();
		
		labCur[1].text = pet.GetAttack(newLevel - 1).ToString();
		labDelta[1].text = "+" + (pet.GetAttack(newLevel) - pet.GetAttack(newLevel - 1)).ToString();
		
		labCur[2].text = pet.GetDefence(newLevel - 1).ToString();
		labDelta[2].text = "+" + (pet.GetDefence(newLevel) - pet.GetDefence(newLevel - 1)).ToString();
		
		labCur[3].text = pet.GetSpecAttack(newLevel - 1).ToString();
		labDelta[3].text = "+" + (pet.GetSpecAttack(newLevel) - pet.GetSpecAttack(newLevel - 1)).ToString();
		
		labCur[4].text = pet.GetSpecDefence(newLevel - 1).ToString();
		labDelta[4].text = "+" + (pet.GetSpecDefence(newLevel) - pet.GetSpecDefence(newLevel - 1)).ToString();
		
		labCur[5].text = pet.GetSpeed(newLevel - 1).ToString();
		labDelta[5].text = "+" + (pet.GetSpeed(newLevel) - pet.GetSpeed(newLevel - 1)).ToString();
		Invoke("Dismiss", 2f);
	}

	private void Dismiss()
	{
		TweenPosition.Begin(gameObject, 0.3f, new Vector3(360f, 0f, 0f));
		// The object is destroyed a little after the 0.3 second tween, so the slide can finish.
		Destroy(gameObject, 0.4f);
	}



	// Update is called once per frame
	void Update () 
	{
	
	}

	//在此添加静态函数
	public static void Show(PetData pet, int newLevel, Transform tParent = null)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFighterLevelUp", true);
		if(tParent == null)
		{
			go.transform.parent = FightMonitor.cs.transform;
		}else{
			go.transform.parent = tParent;
		}
		go.GetComponent<DlgFighterLevelUp>().ShowLevelUp(pet, newLevel);
	}

}
