/*
 * A tappable server-list entry that shows the server name at its index and passes that index to
 * the callback when tapped.
 */
using LitJson;
using UnityEngine;

public class ChannelItem : MonoBehaviour {
    public UILabel labText;

    DaldeDor.DelegateIntParam funcTap;
    int myIdx;

    // Use this for initialization
    void Start()
    {
        this.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }
    void OnTap()
    {
        // A tap is ignored when no callback is set.
        if (funcTap != null)
        {
            funcTap(myIdx);
        }
    }
    void Update()
    {

    }

    public void SetChannel(int idx, DaldeDor.DelegateIntParam callback)
    {
        myIdx = idx;
        funcTap = callback;
        labText.text = ServerListMgr.instance.server_list[idx].name;
    }
}
