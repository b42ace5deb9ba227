/*
 * Displays bag slots 0 to 5 from the player's pet manager as PetBtnInBag buttons. The list is
 * rebuilt on start, on PetData events and after a dismissal. Tapping a pet opens DlgPetDetail in
 * the showForWhat mode. If this dialog has a callback, the detail page can choose the pet, which
 * forwards it to the callback and closes both dialogs. ChoosePet and ShowForChatAttach set the
 * mode and the callback right after Show, and Back reports null.
 */
using UnityEngine;
using LitJson;
using DaldeDor;

/// <summary>
/// Values of DlgPetsInBag's showForWhat (PetBtnInBag shows the egg class for 11).
/// </summary>
public enum PetQueryType {
    CanHatch = 11,
}

public class DlgPetsInBag : MonitorBase {

    public static DlgPetsInBag cs = null;
    public GameObject goPetsParent;
    public UIButton btnBack;
    public GameObject goBg;
    public PetData curPet = null;

    public GameObject panelDrag;

    /// <summary>
    /// Stays 0 when opened through Show alone. ChoosePet defaults it to 1 and ShowForChatAttach
    /// sets it to 2.
    /// </summary>
    int showForWhat = 0;

    public DelegateOnChoosePet callback = null;
    object callbackParam = null;

    // Use this for initialization
    void Start () {
        cs = this;

        btnBack.onClick.Add(new EventDelegate(OnBtnBack));

        goBg.transform.localScale = DlgUtil.bgScale;

        RefreshList();

        MonitorEvent("PetData");
    }

    void OnPetData(WorldEvent oneEvent)
    {
        RefreshList();
    }

    public void OnDismissPet(PetData pet)
    {
        // Sends RemovePet with the guid, then removes the pet locally and redraws without waiting
        // for the server.
        JsonData json = new JsonData();

        json["pet"] = pet.guid;

        WorldProxy.instance.SendDataToServer("RemovePet", json);

        WorldProxy.instance.mainRole.petMgr.RemoveByGuid(pet.guid);

        RefreshList();
    }

    void RefreshList()
    {
        //destroy all
        for (int i = 0; i < goPetsParent.transform.childCount; ++i)
        {
            // Destroy is deferred to the end of the frame, so childCount doesn't shrink during the
            // loop and every old button gets removed.
            Destroy(goPetsParent.transform.GetChild(i).gameObject);
        }

        GameObject goPrefab = Resources.Load("Dlg/prefab/PetBtnInBag") as GameObject;

        PetMgr mgr = WorldProxy.instance.mainRole.petMgr;

        for (int i = 0; i < 6; ++i)
        {
            GameObject go = Object.Instantiate(goPrefab);
            go.transform.parent = goPetsParent.transform;
            go.transform.localScale = Vector3.one;
            // Rows step 180 downward from 427, so slot 5 sits at -473.
            go.transform.localPosition = new Vector3(0, 427 - i * 180, 0);
            PetData pet = null;

            // A missing slot passes a null pet to its button.
            if (mgr.bag.ContainsKey(i))
            {
                pet = mgr.bag[i];
            }

            go.GetComponent<PetBtnInBag>().SetPet(pet, OnTapPet, this);
        }
    }

    public int GetShowForWhat()
    {
        return showForWhat;
    }

    void OnBtnBack()
    {
        if (callback != null)
        {
            callback(null, callbackParam);
        }

        CloseDlg();
    }

    void OnTapPet(System.Object obj)
    {
        PetData pet = obj as PetData;
        curPet = pet;

        DelegateOnChoosePet callback;
        // The detail page only gets a choose callback when this dialog has one of its own.
        // Parenting the detail page here makes it go away when this dialog is destroyed.
        callback = OnChoosePetInDetailPage;
        if (this.callback == null)
            callback = null;
        DlgPetDetail.ShowFor(showForWhat, pet, callback, callbackParam).transform.parent = transform;
    }

    void OnChoosePetInDetailPage(PetData pet, System.Object param)
    {
        OnChangePet(pet);
    }

    public void OnChangePet(PetData myPet)
    {
        if (callback != null)
        {
            callback(myPet, callbackParam);
        }
        CloseDlg();
    }

    void CloseDlg()
    {
        GameObject.Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update () {
	
	}

    public static GameObject Show()
    {
        return DlgUtil.ShowDlg("Dlg/DlgPetsInBag", true);
    }

    public static GameObject ChoosePet(DelegateOnChoosePet callback, System.Object callbackParam, int showForWhat = 1)
    {
        GameObject obj = Show();
        DlgPetsInBag script = obj.GetComponent<DlgPetsInBag>();
        script.showForWhat = showForWhat;
        script.callback = callback;
        script.callbackParam = callbackParam;
        // Back is shown only when the mode is above 1, so ChoosePet's default of 1 hides it.
        script.btnBack.gameObject.SetActive(showForWhat > 1);
        return obj;
    }

    public static GameObject ShowForChatAttach(DelegateOnChoosePet callback, System.Object callbackParam)
    {
        GameObject obj = Show();
        DlgPetsInBag script = obj.GetComponent<DlgPetsInBag>();
        script.showForWhat = 2;
        script.callback = callback;
        script.callbackParam = callbackParam;
        // Raising the depth by 500 draws this panel above lower-depth panels, such as the chat
        // view that opens it.
        obj.GetComponent<UIPanel>().depth += 500;
        return obj;
    }

}
