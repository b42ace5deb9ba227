/*
 * Entry screen shown before joining the game, exposed to Lua through the SLua attribute. Start
 * shows the name of the previously selected server, but hides that label and the server list
 * button. Enter closes the screen and calls GameStart.EnterGame. Fix resources asks for
 * confirmation, overwrites the local resource and data version strings, then returns to the login
 * dialog.
 */
using UnityEngine;

[SLua.CustomLuaClass]
public class DlgEnterGame : MonoBehaviour {
    public UIButton btnEnter;
    public UILabel labSelServer;
    public UIButton btnServerList;
    public UIButton btnFixRes;
	void Start () {
        // These two buttons don't play the usual click sound.
        btnEnter.playSndOnClick = false;
        btnServerList.playSndOnClick = false;
        btnEnter.onClick.Add(new EventDelegate(OnBtnEnter));
        btnServerList.onClick.Add(new EventDelegate(OnBtnServerList));
        // GetServer can return null, for example when the saved server is no longer listed, and
        // then the label is left empty.
        GameServerInfo one = ServerListMgr.instance.GetServer(UserBaseInfo.instance.sel_server);
        if(one!=null)
        {
            // 重新进入游戏的时候，默认登录同样的服
            labSelServer.text = one.name;
        }
        else
        {
            labSelServer.text = string.Empty;
        }
        labSelServer.transform.parent.gameObject.SetActive(false);
        btnServerList.gameObject.SetActive(false);

        btnFixRes.onClick.Add(new EventDelegate(OnBtnFixRes));
    }

    void OnBtnFixRes(){
        DlgConfirm.Show("当数据下载异常无法进入游戏，或游戏里地图显示异常时，可进行客户端修复，修复会重新下载所需的文件。\n是否进行资源修复？", OnConfirmFixRes);
    }
    void OnConfirmFixRes(object param, int resp){
        // Only response 0 resets the versions; any other response keeps the screen as it is.
        if(resp==0){
            ResMgr.cs.SetVerResLocal("00000000");
            ResMgr.cs.SetVerDataLocal("00000000");
            DlgLogin.Show();
            Destroy(gameObject);
        }
    }

    void OnBtnServerList()
    {
        // The screen is destroyed before the next dialog opens, so only one of the two is active.
        Destroy(this.gameObject);
        DlgServerList.Show();
    }

    void OnBtnEnter(){
        Destroy(this.gameObject);
        GameStart.cs.EnterGame();
    }

	void Update () {
	}

    public static void Show(){
        DlgUtil.ShowDlg("Dlg/DlgEnterGame");
        
    }
}
