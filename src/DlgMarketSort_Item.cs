/*
 * A row in the sort-priority list: SetData names its GameObject after the option index, and
 * turning its toggle on reports that GameObject to the callback.
 */
using UnityEngine;
using DaldeDor;

public class DlgMarketSort_Item : MonoBehaviour
{
    public UILabel labOpt;
    public UIToggle tog;
    DelegateObjParam callback;

	void Start ()
    {
        tog.onChange.Add(new EventDelegate(OnTog));
	}
    void OnTog()
    {
        if (UIToggle.current.value)
        {
            callback(gameObject);
        }
    }

	void Update ()
    {
	}

    public void SetData(int idx, string title, DelegateObjParam func)
    {
        labOpt.text = title;
        callback = func;
        name = idx.ToString();
    }
}
