/*
 * Drag handler for pet buttons in the bag; dropping one button on another reorders the pets. While
 * dragging, the button sits under the dialog's drag panel. On release it goes back to its stored
 * parent. If it lands on another button holding a pet, it tweens to that button's spot while the
 * other tweens here; the two stored positions are exchanged and the main role swaps the pets.
 * Otherwise it tweens back to its own spot.
 */
using UnityEngine;
using DaldeDor;

public class DragDropMyPet : UIDragDropItem
{
    Vector3 oriPos;
    Transform oriParent;
    Transform dragParent;
    // Use this for initialization
    protected override void Start()
    {
        oriParent = transform.parent;
        oriPos = transform.localPosition;
        dragParent = GetComponent<PetBtnInBag>().dlgPets.panelDrag.transform;
    }

    protected override void OnDragDropStart()
    {
        transform.parent = dragParent;
        base.OnDragDropStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        Debug.Log("target obj=" + surface.name);
        PetBtnInBag petBtn = surface.GetComponent<PetBtnInBag>();
        if (petBtn == null)
        {
            transform.parent = oriParent;
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            TweenPosition.Begin(gameObject, 0.2f, oriPos);
        }
        else
        {
            DragDropMyPet ddPet = surface.GetComponent<DragDropMyPet>();
            PetData dropPet = surface.GetComponent<PetBtnInBag>().myPet;
            if (dropPet == null)
            {
                transform.parent = oriParent;
                gameObject.SetActive(false);
                gameObject.SetActive(true);
                TweenPosition.Begin(gameObject, 0.2f, oriPos);
            }
            else
            {
                // oriPos2 keeps the target's old spot through the exchange, so each button ends
                // with the other's former position as its new home.
                Vector3 oriPos2 = ddPet.oriPos;
                transform.parent = oriParent;
                gameObject.SetActive(false);
                gameObject.SetActive(true);
                TweenPosition.Begin(gameObject, 0.2f, oriPos2);
                ddPet.oriPos = oriPos;
                TweenPosition.Begin(ddPet.gameObject, 0.2f, oriPos);
                oriPos = oriPos2;
                // swap serial
                PetData petThis = GetComponent<PetBtnInBag>().myPet;
                WorldProxy.instance.mainRole.SwapPetPos(dropPet, petThis);
            }
        }
    }
}
