/*
 * Shows a single-instance prompt with a line of text and an optional action button. The static cs
 * tracks the open instance so that Show can reuse it.
 */
using UnityEngine;
using DaldeDor;

public class DlgWhatToDo : MonoBehaviour {
	public UIButton btnDo;
	public UILabel labWhat;
	public UILabel labDo;
    private DelegateNoParam callback;
    public static DlgWhatToDo cs;

	void Start () {
        cs = this;
        btnDo.onClick.Add(new EventDelegate(OnBtnDo));
	}

	void OnBtnDo()
	{
        if (callback != null)
        {
            callback();
        }
	}

	/// <summary>
	/// Clears cs only if it still points at this instance.
	/// </summary>
	void OnDestroy () {
		if (cs == this) {
			cs = null;
		}
	}

	void Update () {

	}

	void SetWhatToDo(string what, string toDo)
	{
		labWhat.text = what;
		// A null or empty action text hides the button.
		if (string.IsNullOrEmpty (toDo)) {
			btnDo.gameObject.SetActive (false);
		} else {
			btnDo.gameObject.SetActive (true);
			labDo.text = toDo;
		}
	}

    public static DlgWhatToDo Show(string what, string toDo, DelegateNoParam callback)
    {
        // Reuses the open dialog when cs is set, replacing its text and callback; otherwise it
        // opens a new one from the prefab.
        DlgWhatToDo dlg = cs;
        if (cs == null)
        { 
            GameObject go = DlgUtil.ShowDlg("Dlg/DlgWhatToDo");
            dlg = go.GetComponent<DlgWhatToDo>();
        }
        dlg.SetWhatToDo(what, toDo);
        dlg.callback = callback;
        return dlg;
    }
}
