/*
 * One row of the picker list: SetData stores the label text, the row's index and the callback, and
 * a tap reports that index back, so SetData has to run before a tap.
 */
using System;
using LitJson;
using UnityEngine;
using DaldeDor;

public class DlgSelect_Item : MonoBehaviour
{
    public UILabel labTxt;
    public UIButton btn;

    DelegateIntParam callback;
    int myId = 0;
    // Use this for initialization
    void Start()
    {
        btn.onClick.Add(new EventDelegate(OnBtnTap));
    }

    void OnBtnTap()
    {
        //选中了
        callback(myId);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(int id, String txt, DelegateIntParam func)
    {
        labTxt.text = txt;
        myId = id;
        callback = func;
    }
}
