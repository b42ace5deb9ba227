/*
 * One row of the shortcut list: SetShortcut stores an item id, label text and callback, and a tap
 * on the row's own UIButton passes that id back to the callback.
 */
using UnityEngine;
using DaldeDor;

public class DlgShortcut_Item : MonoBehaviour {
    
	// Use this for initialization
	void Start () {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnTap));
	}

    int myId;
    public UILabel labText;
    void OnTap()
    {
        myCallback(myId);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    DelegateIntParam myCallback;
    public void SetShortcut(int item_id, string title, DelegateIntParam callback)
    {
        myId = item_id;
        labText.text = title;
        myCallback = callback;
    }
}
