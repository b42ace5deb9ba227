/*
 * Drag handler for the held-item icon on a pet's bag button; it lets the player swap items between
 * two pets. Refresh reads the pet from the PetBtnInBag two levels up and shows the item's name and
 * icon, or hides the slot when the pet holds no item. A drop on another pet button or item icon
 * exchanges the two icons' parents and pet references, then tells the main role to swap the items.
 * Any other drop tweens the icon back.
 */
using UnityEngine;
using DaldeDor;

public class DragDropPetItem : UIDragDropItem
{
    public UISprite sprItem;
    public UILabel labItem;
    public UISprite sprBg;
    public UISprite sprName;

    Vector3 oriPos;
    Transform oriParent;
    Transform dragParent;
    PetData myPet;

    // Use this for initialization
    protected override void Start()
    {
        oriPos = transform.localPosition;
        oriParent = transform.parent;
        // The drag panel is found four parent levels up, so this depends on the icon's fixed place
        // in the dialog hierarchy.
        dragParent = transform.parent.parent.parent.parent.Find("PanelDrag");
    }

    public void Refresh()
    {
        myPet = transform.parent.parent.GetComponent<PetBtnInBag>().myPet;
        if (myPet.item > 0)
        {
            sprBg.enabled = true;
            sprName.enabled = true;

            ItemInfo info = ItemInfo.GetInfo(myPet.item);
            labItem.text = "[000000]" + info.GetName();
            // A positive atlas value selects the second item atlas.
            if (info.atlas > 0)
            {
                sprItem.atlas = ResMgr.atlasItem1;
            }
            else
            {
                sprItem.atlas = ResMgr.atlasItem;
            }
            sprItem.spriteName = info.icon;
            sprItem.MakePixelPerfect();
        }
        else
        {
            labItem.text = string.Empty;
            sprItem.spriteName = string.Empty;
            sprBg.enabled = false;
            sprName.enabled = false;
        }
    }

    protected override void OnDragStart()
    {
        transform.parent = dragParent;
        base.OnDragStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        PetBtnInBag petBtn = surface.GetComponent<PetBtnInBag>();
        DragDropPetItem ddPet = null;
        if (petBtn == null)
        {
            ddPet = surface.GetComponent<DragDropPetItem>();
        }
        else
        {
            ddPet = petBtn.goItem.GetComponent<DragDropPetItem>();
        }

        // Dropping onto the same pet's item icon counts as no swap.
        if (ddPet == null || myPet == ddPet.myPet)
        {
            // not swappable
            transform.parent = oriParent;
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            TweenPosition.Begin(gameObject, 0.2f, oriPos);
        }
        else
        {
            Transform oriParent2 = ddPet.transform.parent;
            ddPet.transform.parent = oriParent;
            transform.parent = oriParent2;
            ddPet.gameObject.SetActive(false);
            ddPet.gameObject.SetActive(true);
            ddPet.oriParent = ddPet.transform.parent;
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            oriParent = transform.parent;
            // Both icons tween to this icon's stored local position under their new parents, and
            // oriPos itself stays unchanged.
            TweenPosition.Begin(ddPet.gameObject, 0.2f, oriPos);
            TweenPosition.Begin(gameObject, 0.2f, oriPos);
            // swap serial
            PetData petThis = ddPet.myPet;
            PetData petTarget = this.myPet;
            this.myPet = petThis;
            ddPet.myPet = petTarget;
            WorldProxy.instance.mainRole.SwapPetItem(petThis, petTarget);
        }
    }
}
