/*
 * A checkbox for one item type in the market search filter. SetData labels the box and checks it
 * when the type is absent from DlgItemMarketSearch.cs.hideTypes. Checking removes the type from
 * hideTypes, and unchecking adds it without making duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMarketSearchOptItem : MonoBehaviour
{
	public UIToggle tog;
	public UILabel labType;

	string myType = string.Empty;

	// Use this for initialization
	void Start ()
	{
		tog.onChange.Add(new EventDelegate(OnTap));
	}

	void OnTap()
	{
		if (UIToggle.current.value)
		{
			DlgItemMarketSearch.cs.hideTypes.Remove(myType);
		}
		else
		{
			if (!DlgItemMarketSearch.cs.hideTypes.Contains(myType))
			{
				DlgItemMarketSearch.cs.hideTypes.Add(myType);
			}
		}
	}

	public void SetData(string t)
	{
		labType.text = DaldeDor.StrInfo.GetVal(t);
		myType = t;
		tog.value = !DlgItemMarketSearch.cs.hideTypes.Contains(myType);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
