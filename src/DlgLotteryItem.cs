/*
 * One tappable number cell: it stores its number and a callback from SetLotteryNum, reports taps
 * through that callback, and shows or hides its selection marker when asked.
 */
using UnityEngine;
using DaldeDor;

public class DlgLotteryItem : MonoBehaviour
{
    public UILabel labNum;
    public GameObject goSel;

    private int myNum;
    private DelegateIntParam myCallback;

    void Start()
    {
        goSel.gameObject.SetActive(false);
        this.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
    }

    private void OnTap()
    {
        // SetLotteryNum must have been called first, because myCallback is unset until then.
        myCallback.Invoke(myNum);
    }

    /// <summary>
    /// 设置抽奖的号码
    /// </summary>
    public void SetLotteryNum(int num, DelegateIntParam callback)
    {
        this.myCallback = callback;
        myNum = num;
        // The bracketed hex prefix is an NGUI color tag that draws the number in red.
        labNum.text = "[f00000]"+num.ToString();
    }

    //选中状态切换
    public void SetSelState(bool bSel)
    {
        goSel.SetActive(bSel);
    }
}
