/*
 * Sets up an NPC's tappable name tag. Start shows the name with a color prefix picked by
 * owner.color and sizes the tag to the label, or hides both when color is 0. Taps go to
 * MainRoleCtrl.cs, so SetEntity must run before Start.
 */
using System;
using UnityEngine;
using DaldeDor;

public class NpcMonitor : MonoBehaviour {
    public UISprite sprNameTag;
    public UILabel labName;
    public UIButton btnBox;

    NpcProxy owner;

    void Start() {
        btnBox.onClick.Add (new EventDelegate(OnTapNpc));

        sprNameTag.atlas = ResMgr.atlasNameTag;
        if (owner.color > 0) {
            // owner.color indexes NpcNameColor, so only 1 to 3 give a prefix.
            labName.text = NpcNameColor [owner.color] + owner.id.name;
            labName.AssumeNaturalSize ();
            // The tag is half the label width plus 16, e.g. a 100-wide label gives 66.
            sprNameTag.width = Convert.ToInt32 (labName.width) / 2 + 16;
        } else {
            sprNameTag.gameObject.SetActive (false);
            labName.gameObject.SetActive (false);
        }
    }

    void OnTapNpc() {
        if (MainRoleCtrl.cs != null) {
            MainRoleCtrl.cs.OnTapNpc (owner);
        }
    }
	
	void Update() {
	}

    public void SetEntity(EntityProxy ent, bool noAnimator=false) {
        owner = ent as NpcProxy;

        if (noAnimator)
        {
            btnBox.transform.parent.localPosition = new Vector3(0, -48);
        }
    }

    static string[] NpcNameColor = new string[]{ "", "[00ff00]", "[ffff00]", "[ff0000]" };
}
