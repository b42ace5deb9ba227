/*
 * Toggles this object's first child by the owning map object's state, showing it only while state
 * is 0 and drawing its mesh on the sl-role2 sorting layer.
 */
using UnityEngine;
using DaldeDor;

public class MapObjMonitor : MonoBehaviour {
    GameObject childObj;
    MapObjProxy owner;
	void Start() {
	
	}
	
	void Update() {
	
	}

    public void SetEntity(EntityProxy ent) {
        owner = ent as MapObjProxy;

        if(transform.childCount>0) {
            childObj = transform.GetChild (0).gameObject;
        }

        RefreshState ();
    }

    void OnPropChanged() {
        RefreshState ();
    }

    public void RefreshState() {
        if (childObj != null) {
            childObj.SetActive (owner.state == 0);
            childObj.GetComponentInChildren<MeshRenderer> ().sortingLayerName = "sl-role2";
        }
    }
}
