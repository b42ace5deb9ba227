/*
 * Asks the player whether to forget a move in order to learn a new one, then reports the answer
 * through a callback. Show creates the dialog, stores the callback, its parameter and the skill
 * id, and opens a fight message that is destroyed along with the dialog. Choosing to forget
 * reports 1 at once. Declining first asks for confirmation and reports 0 only after that.
 */
using UnityEngine;
using DaldeDor;
using LitJson;

public delegate void DelegateOnForgetOrNot(int sel, object param);

public class DlgFight_ForgetOrNot : MonoBehaviour {
	public UIButton btnForget;
	public UIButton btnNot;
	
	private DelegateOnForgetOrNot callback;
	private object callbackParam;
	private int skToLearn;
	private GameObject attachObj;
	
	// Use this for initialization
	void Start () {
		btnForget.onClick.Add(new EventDelegate(OnBtnForget));
		btnNot.onClick.Add(new EventDelegate(OnBtnNot));
	}
	
	private void OnBtnForget()
	{
		GameObject.Destroy(gameObject);
		callback(1, callbackParam);
	}

	private void OnBtnNot()
	{
		DlgConfirm.Show(StrInfo.Format("确定要放弃学习{0}？", SkillInfo.GetInfo(skToLearn).GetName()), OnConfirmGiveUpLearnSkill, null);
	}

	private void OnConfirmGiveUpLearnSkill(object param, int resp)
	{
		// Only a response of 0 closes the dialog and reports giving up; any other response leaves
		// this dialog open.
		if (resp == 0) {
			GameObject.Destroy(gameObject);
			callback(0, callbackParam);
		}
	}
	
	private void OnDestroy()
	{
		GameObject.Destroy(attachObj);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	static public void Show(PetData pet, int skToLearn, DelegateOnForgetOrNot callback, object callbackParam)
	{
		GameObject go = DlgUtil.ShowDlg("Dlg/Fight/DlgFight_ForgetOrNot");
		DlgFight_ForgetOrNot dlg = go.GetComponent<DlgFight_ForgetOrNot>();
		dlg.callback = callback;
		dlg.callbackParam = callbackParam;
		dlg.skToLearn = skToLearn;
		dlg.attachObj = DlgFightMsg.Show(string.Format(DaldeDor.StrInfo.GetFormatVal("为了学习[{0}]\n要忘记其他招式吗？"), DaldeDor.SkillInfo.GetInfo(skToLearn).GetName()), 99999);
	}

}
