/*
 * One channel row. SetChannel stores the JSON entry and its number. A confirmed tap makes it the
 * user's channel and shuts down the current TCP connection with the switch flag set.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

public class DlgChannel_Item : MonoBehaviour 
{
    public UILabel labItem;
    public UISprite sprItem;
    /// <summary>
    /// Defaults to 1 until SetChannel reads the entry's "channel" value.
    /// </summary>
    int myChannelId = 1;
    JsonData myCh;
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    void OnTap() 
    {
        // Tapping the current channel only shows a tip.
        if (myChannelId == UserBaseInfo.instance.myChannel)
        {
            DlgTips.Show(string.Empty, "当前就在频道" + myChannelId);
            return;
        }
        DlgConfirm.Show("确定要切换到频道" + myChannelId + "吗？", OnConfirmSwitch);
    }

    void OnConfirmSwitch(object param, int resp)
    {
        // Response 0 is the confirm answer. The service comes from the stored entry, so SetChannel
        // must have run first.
        if (resp == 0)
        {
            UserBaseInfo.instance.myChannel = myChannelId;
            UserBaseInfo.instance.channelService = (string)myCh["service"];
            GameStart.switchChannel = true;
            //断开当前连接
            GameStart.tcpClient.Shutdown();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetChannel(JsonData ch) 
    {
        myCh = ch;
        myChannelId = (int)ch["channel"];
        labItem.text = "频道"+ myChannelId;
    }
}
