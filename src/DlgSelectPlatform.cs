/*
 * Sets which server base address GameStart uses. Every button shares one handler that picks
 * GameStart.baseUrl by the button's object name, then closes the dialog.
 */
using LitJson;
using UnityEngine;
using DaldeDor;

public class DlgSelectPlatform : MonoBehaviour
{
    public UIButton[] btns;

    // Use this for initialization
    void Start ()
    {
        for (int i=0; i<btns.Length; ++i)
        {
            btns[i].onClick.Add(new EventDelegate(OnPlatformBtnTap));
        }

    }

    void OnPlatformBtnTap()
    {
        var name = UIButton.current.name;

        // Any other button name leaves baseUrl unchanged but still closes the dialog.
        if (name == "alpha")
        {
            GameStart.baseUrl = "https://alpha.gameserver.example";
        }
        else if (name == "pfo")
        {
            GameStart.baseUrl = "https://acc.gameserver.example";
        }

        Destroy(gameObject);

    }

	// Update is called once per frame
	void Update ()
    {
		
	}

    public static void Show()
    {
        DlgUtil.ShowDlg("Dlg/DlgSelectPlatform");
    }
}
