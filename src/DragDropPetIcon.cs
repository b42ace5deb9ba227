/*
 * Drag handler for pet icons in the pet storage dialog. It moves a pet between the bag and the
 * storage boxes, or swaps it with another icon. During a drag, SwitchBox runs every 0.8 seconds
 * and pages the dialog left or right while the icon sits beyond x ±330. On release, the drop
 * surface's name or component decides the result: a move to the bag, a move to a free slot in the
 * current box, a swap, or a plain return. TweenToRightPos then reparents the icon to wherever its
 * pet now belongs.
 */
using System;
using UnityEngine;
using DaldeDor;

public class DragDropPetIcon : UIDragDropItem
{
    /// <summary>
    /// Name of the icon being dragged, or null when no drag is active. It is set on drag start and
    /// cleared on release.
    /// </summary>
    public static string petDraging = null;
    public UISprite sprIcon;
    Transform dragParent;

    DlgPetMgr dlgPetMgr; 
    bool bInSwitching = false;

    protected override void Start()
    {
        dragParent = transform.parent.parent.Find("PanelDrag");
        Transform tr = dragParent.transform;
        // Climbs upward from the drag panel until an ancestor carries DlgPetMgr.
        while (dlgPetMgr == null)
        {
            dlgPetMgr = tr.GetComponent<DlgPetMgr>();
            tr = tr.parent;
        }
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        base.OnDragDropMove(delta);
        Debug.Log("icon pos=" + transform.localPosition);
        if (transform.localPosition.x < -330 || transform.localPosition.x > 330)
        {
            bInSwitching = true;
        }
        else
        {
            bInSwitching = false;
        }
    }

    void SwitchBox()
    {
        if (bInSwitching)
        {
            if (transform.localPosition.x < -330)
            {
                dlgPetMgr.OnBtnLeft();
            }
            else
            {
                dlgPetMgr.OnBtnRight();
            }
        }
    }

    void TweenToRightPos()
    {
        // The icon's object name is the key for finding its pet. The dialog supplies the parent
        // for the pet's current place; if there is none, the icon is destroyed.
        PetData pet = WorldProxy.instance.mainRole.petMgr.Find(name);
        Transform trParent = dlgPetMgr.GetPetIconParent(pet);
        if (trParent == null)
        {
            Destroy(gameObject);
            return;
        }
        transform.parent = trParent;
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        TweenPosition.Begin(gameObject, 0.2f, DlgPetMgr.GetPetLocation(pet));
    }

    protected override void OnDragDropStart()
    {
        transform.parent = dragParent;
        petDraging = this.name;
        base.OnDragDropStart();
        InvokeRepeating("SwitchBox", .5f, 0.8f);
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        petDraging = null;
        CancelInvoke();
        base.OnDragDropRelease(surface);
        string name = gameObject.name;
        PetData pet = WorldProxy.instance.mainRole.petMgr.Find(name);
        Debug.Log("target obj=" + surface.name);
        if (surface.name == "PetsInBag")
        {
            // A pet from a box moves into the first empty bag slot (box 0) only while the bag
            // holds fewer than six pets. In every case the icon then tweens to its pet's place.
            if (WorldProxy.instance.mainRole.petMgr.bag.Count < 6 && pet.box > 0)
            {
                WorldProxy.instance.mainRole.SetPetPos(pet, WorldProxy.instance.mainRole.petMgr.GetEmptyPosInBox(0));
            }
            else
            {
                // put all of the same pos as beofre
            }
            TweenToRightPos();
        }
        else if (surface.name == "ContainerBox")
        {
            bool releasable = true;
            // The last pet left in the bag cannot be moved out into a box.
            if (pet.box == 0 && WorldProxy.instance.mainRole.petMgr.bag.Count <= 1)
            {
                // cannot drag the last in bag
                releasable = false;
            }
            // to change box 0~5
            int targetBox = dlgPetMgr.curBox;
            if (WorldProxy.instance.mainRole.petMgr.GetEmptyPosInBox(targetBox) < 0)
            {
                // no empty pos;
                releasable = false;
            }
            if(releasable)
            {
                int oriBox = pet.box;
                // memorizable ori box
                transform.parent = surface.transform;
                // 捕获释放目标位置
                Vector3 releasePos = transform.localPosition;
                Debug.Log("releasePos " + releasePos);
                // 新位置
                int idx = DlgPetMgr.LocationToIdxInBox(transform.localPosition);
                Debug.Log("target Idx = " + idx);
                // A position encodes box and slot as box*100 + index, so slot 7 of box 3 is 307.
                int newPos = targetBox * 100 + idx;
                // 如果目标位置已经有其他精灵，则取消操作
                if (WorldProxy.instance.mainRole.petMgr.GetPetAtBox(targetBox, newPos) == null)
                {
                    WorldProxy.instance.mainRole.SetPetPos(pet, newPos);
                    TweenToRightPos();
                    // Taking a pet out of the bag changes the bag's contents, so the bag view is
                    // redrawn.
                    if (oriBox == 0)
                    {
                        dlgPetMgr.RefreshPetsInBag();
                    }
                }
                else
                {
                    releasable = false;
                }
            }

            if (!releasable)
            {
                TweenToRightPos();
            }
        }
        else if (surface.GetComponent<DragDropPetIcon>() != null)
        {
            DragDropPetIcon ddIcon = surface.GetComponent<DragDropPetIcon>();

            // The dialog swaps the two pets, and then each icon tweens to its pet's new place.
            dlgPetMgr.SwapPetPos(gameObject, surface);
            
            TweenToRightPos();

            ddIcon.TweenToRightPos();
        }
        else
        {
            TweenToRightPos();
        }
    }
}
